/*
 * Drives the track's visuals during a race by handing each race state to a strategy object and by
 * updating interactables and effects on every physics step. Setup stores the model, passes it and
 * this view to the strategy factory, subscribes to race state changes, prepares the interactable
 * view and creates the fullscreen effect. UnloadAssets removes that subscription and clears the
 * effect. Whenever the model reports a new race state, the old strategy is deactivated and a fresh
 * one is created and activated. The crash strategy calls back into InitialCrashMoment, CrashResult
 * and CrashFinished, which forward to the model, and it reads the fog fields declared here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Happy.Messages;
using Happy.Feedback_;

namespace Crashers
{
    public class TrackView : MonoBehaviour
    {
        private const string LOG_TAG = "TrackView";

        public Transform PlayerStartPos;
        public Transform EnemyStartPos;
        public Transform TriggerCrashStatePos;
        public Vector3 CarPornFXOffset;

        /// <summary>
        /// Read by the crash strategy, which moves the material's "_Fade" vector toward
        /// TargetFogFading at a pace driven by FogFadingTime and restores the starting vector on
        /// deactivation.
        /// </summary>
        public MeshRenderer CrashAreaFog;
        public Vector4 TargetFogFading;
        public float FogFadingTime;
        
        /// <summary>
        /// Filled by Zenject injection; Setup and FixedUpdate rely on these being bound.
        /// </summary>
        [Inject]
        private TrackViewStrategyFactory TrackViewStrategyFactory;
        [Inject]
        private ITimeProvider TimeProvider;
        [Inject]
        private IInteractableView TrackInteractableView;
        [Inject]
        private IFactory<ICarModel, ITrackEffectView>  FullScreenEffectFactory;

        private TrackModel TrackModel;
        /// <summary>
        /// Strategy for the current race state. It stays null until the first state change arrives,
        /// so FixedUpdate does nothing until then.
        /// </summary>
        private ITrackViewStrategy ActiveStrategy;

        private ITrackEffectView EffectView;

        /// <summary>
        /// True when any unlocked power-up of the player's car is a pedestrian power-up;
        /// UpdatePedEffects returns at once while it is false.
        /// </summary>
        public bool PlayerHasPedPowerup = false;

        public TrackView()
        {
        }

        public void Setup(TrackModel model)
        {
            TrackModel = model;
            // The factory must receive the model and this view before the state-change
            // subscription, because SetActiveStrategy creates strategies from them.
            TrackViewStrategyFactory.Setup(TrackModel, this);
            TrackModel.OnRaceStateChanged += SetActiveStrategy;
            TrackInteractableView.Setup(TrackModel.InteractableModel, TrackModel.PlayerStartPos);
            CreateFullscreenEffectView();

            // Recomputed by OR-ing PedPowerUp over every unlocked power-up, so an empty collection
            // leaves it false.
            PlayerHasPedPowerup = false;
            foreach(var powerup in TrackModel.PlayerCar.Model.UnlockedPowerUpPerId.Values)
            {
                PlayerHasPedPowerup = PlayerHasPedPowerup || powerup.PedPowerUp;
            }
        }

        private void CreateFullscreenEffectView()
        {
            EffectView = FullScreenEffectFactory.Create(TrackModel.PlayerCar.Model);
        }

        /// <summary>
        /// Passes the caller's loader id with "/TrackView" appended, so "Race" becomes
        /// "Race/TrackView", and returns the interactable view's load task.
        /// </summary>
        public Foundation.Task LoadAssets(string loaderId)
        {
            return TrackInteractableView.LoadAssets(loaderId + "/TrackView");
        }

        /// <summary>
        /// Reverses Setup: resets and drops the effect view, unloads interactable assets and
        /// unsubscribes, so later race state changes no longer create strategies.
        /// </summary>
        public void UnloadAssets()
        {
            EffectView.Reset();
            EffectView = null;
            TrackInteractableView.UnloadAssets();

            TrackModel.OnRaceStateChanged -= SetActiveStrategy;
        }

        /// <summary>
        /// The previous strategy is deactivated first, so it releases its event subscriptions
        /// before its replacement subscribes. The factory throws for RaceStateId.None.
        /// </summary>
        private void SetActiveStrategy(RaceStateId newStateId)
        {
            Feedback.Log(LOG_TAG, "Strategy set to " + newStateId);

            if (ActiveStrategy != null)
            {
                ActiveStrategy.Deactivate();
            }

            ActiveStrategy = TrackViewStrategyFactory.Create(newStateId);
            ActiveStrategy.Activate();
        }

        public void InitialCrashMoment()
        {
            TrackModel.InitialCrashFinished();
        }

        public void CrashResult()
        {
            // In the first tutorial race the result display is skipped and the crash is completed
            // at once.
            if (!TrackModel.IsFirstTutorialRace)
            {
                TrackModel.ShowCrashResult();
            }
            else
            {
                CrashFinished();
            }
        }

        public void CrashFinished()
        {
            TrackModel.CrashCompleted();
        }

        /// <summary>
        /// Runs only once a strategy exists. On each step the strategy is updated first, then the
        /// interactables with the player car's position and SpeedTotal, then pedestrian effects,
        /// then the fullscreen effect, all with the same delta time.
        /// </summary>
        private void FixedUpdate()
        {
            if (ActiveStrategy != null)
            {
                ActiveStrategy.Update(TimeProvider.DeltaTime);

                UpdateInteractables();
                UpdatePedEffects();
                EffectView.Update(TimeProvider.DeltaTime);
            }
        }

        private void UpdateInteractables()
        {
            Vector3 carSpeedAndDirection = TrackModel.PlayerCar.Model.Position;
            float carSpeed = TrackModel.PlayerCar.Model.SpeedTotal;
            TrackInteractableView.Update(carSpeedAndDirection, carSpeed);
        }

        /// <summary>
        /// For each not-yet-hit pedestrian that has PUPWillKill set and passes IsInRangeFromCar
        /// with a range of 60, the car's pedestrian power-ups are activated, a slot of the repulse
        /// effect is aimed at the pedestrian, and the pedestrian is marked ShotAt.
        /// </summary>
        private void UpdatePedEffects()
        {
            if(!PlayerHasPedPowerup)
            {
                return;
            }
            List<InteractableBehaviour> notHitNPCs = TrackInteractableView.GetNextNotHittablePeds();
            Vector3 crashPoint = TrackModel.PlayerCar.View.EffectLocationRig.GetLocationTransform(EffectLocationRig.EffectLocation.CrashPoint).position;

            int shots = 0;
            foreach (InteractableBehaviour repulsifiable in notHitNPCs)
            {
                if (!repulsifiable.InteractableData.PUPWillKill)
                {
                    continue;
                }

                Vector3 pedestrianPosition = repulsifiable.MainRigidBody.position;

                if(!repulsifiable.InteractableData.IsInRangeFromCar(TrackModel, 60f))
                {
                    continue;
                }

                // The direction runs from the car's crash point to the pedestrian. Vector3.Angle
                // is unsigned (0 to 180), so a negative cross-product y makes the angle negative
                // for pedestrians left of the car's forward; a pedestrian 90° to the left yields
                // -90.
                Vector3 direction = pedestrianPosition - crashPoint;
                float angle = Vector3.Angle(TrackModel.PlayerCar.Model.CarTransform.forward, direction);

                Vector3 cross = Vector3.Cross(TrackModel.PlayerCar.Model.CarTransform.forward, direction);
                if (cross.y < 0)
                {
                    angle = -angle;
                }

                // Activation happens only on the first step a pedestrian is handled, because
                // ShotAt is set at the end of this iteration.
                foreach (var powerup in TrackModel.PlayerCar.Model.UnlockedPowerUpPerId.Values)
                {
                    if (powerup.PedPowerUp && !repulsifiable.InteractableData.ShotAt)
                    {
                        powerup.Activate(TrackModel.PlayerCar.View, false, Vector3.zero);
                    }
                }
                Happy.EffectSystem.Effect repulse = TrackModel.PlayerCar.View.EffectLocationRig.GetEffectAtPos("CR_FX_Pfx_Ped_Repulse", EffectLocationRig.EffectLocation.CrashPoint);
                if (repulse != null)
                {
                    Transform repG = null;
                    var pedIds = repulse.PedIds;
                    int index = 0;

                    // A pedestrian without a slot claims the first child of the repulse effect
                    // whose PedIds entry is -1 and which carries a RepulsificatorBehaviour. After
                    // that, its stored RepId selects the same child directly. If no free slot is
                    // found, repG stays null and no aiming happens.
                    if (repulsifiable.InteractableData.RepId == -1)
                    {
                        foreach (int id in pedIds)
                        {
                            if (id == -1)
                            {
                                RepulsificatorBehaviour behaviour = repulse.transform.GetChild(index).GetComponent<RepulsificatorBehaviour>();
                                if (behaviour != null)
                                {
                                    repulsifiable.InteractableData.RepId = index;
                                    behaviour.Enable(index, repulsifiable.InteractableData.Id, pedIds);
                                    repG = repulse.transform.GetChild(index);
                                    break;
                                }
                            }
                            index++;
                        }
                    }
                    else
                    {
                        repG = repulse.transform.GetChild(repulsifiable.InteractableData.RepId);
                    }

                    if (repG != null)
                    {                        
                        // The slot is yawed by the signed angle and placed at 18% of the direction
                        // vector in local space, and the particle shape length covers the
                        // remaining 82%. For a pedestrian 10 units away, that is an offset of 1.8
                        // and a length of 8.2.
                        repG.eulerAngles = new Vector3(0, angle, 0);
                        repG.localPosition = direction * 0.18f;
                        float newDistance = direction.magnitude * 0.18f;
                        var shapeModule = repG.GetComponent<ParticleSystem>().shape;
                        float oldLength = shapeModule.length;
                        shapeModule.length = direction.magnitude - newDistance;
                    }
                }

                // Set even when no repulse effect or free slot was available.
                repulsifiable.InteractableData.ShotAt = true;
                shots++;
            }
            

        }
    }
}
