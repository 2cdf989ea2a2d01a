/*
 * Turns car-control messages into lane shifts for the player car, driving CarAnimation, camera
 * transitions, sounds and shift power-ups. Initialize recentres the car and subscribes to control,
 * crash and reset messages. Each accepted press starts a coroutine that chains shift-out,
 * out-of-control and shift-in steps, waiting on durations from CarAnimation's settings while
 * IgnoreInput blocks new presses. CurrentLane (0 is centre) and LaneState track where the car is.
 * A quick repeat tap from a side lane jumps to the other side, and the crash messages first pull
 * the car to centre and then drop the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Crashers.UI;
using Happy.Messages;

namespace Crashers
{
    public class CarAnimationHandler : MonoBehaviour
    {
        public CarAnimation CarAnimation;

        [Zenject.Inject]
        private IHappyMessengerHub MessageHub;
        [Zenject.Inject]
        private ITimeProvider TimeProvider;
        [Zenject.Inject]
        private IAudioController AudioController;

        private UserAccount userAccount;

        private HappyMessageSubscriptionToken CarControlPressedSubscription;
        private HappyMessageSubscriptionToken EnterCrashStateSubscription;
        private HappyMessageSubscriptionToken PrepareEnterCrashStateSubscription;
        private HappyMessageSubscriptionToken ResetTransitionToken;
        /// <summary>
        /// A finished shift adds the direction's integer value; the double tap sets 1 or -1
        /// directly.
        /// </summary>
        private int CurrentLane = 0;
        private ICarModel CarModel;
        private CarView CarView;
        public CarLaneState LaneState;
        /// <summary>
        /// Blocks new shifts while a lane coroutine runs, but not the double-tap check.
        /// </summary>
        private bool IgnoreInput;
        private float DoubleTapThreshold = 0.5f;
        private float LastTap;
        private CarDirection LastTapDir;

        /// <summary>
        /// An off-centre car is sent back with a shift-in, mirrored on the negative side, before
        /// the lane is reset to 0.
        /// </summary>
        public void Initialize(UserAccount userAccount, ICarModel carModel, CarView carView)
        {
            if(CurrentLane != 0)//If we are out of the lane
            {
                TriggerLaneShiftIn(CurrentLane < 0 ? true : false);
            }
            CurrentLane = 0;
            LaneState = CarLaneState.Center;
            this.userAccount = userAccount;
            SubscribeMessages();
            CarModel = carModel;
            CarView = carView;
        }

        /// <summary>
        /// Subscribes only where the token is null, and unsubscribing nulls the tokens, so repeated
        /// Initialize calls never subscribe twice yet re-subscribe after a crash.
        /// </summary>
        void SubscribeMessages()
        {
            if (CarControlPressedSubscription == null)
            {
                CarControlPressedSubscription = MessageHub.Subscribe<CarControlPressedMessage>(ChangeLane);
            }

            if(EnterCrashStateSubscription == null)
            {
                EnterCrashStateSubscription = MessageHub.Subscribe<EnterCrashStateMessage>(CleanUp);
            }

            if(PrepareEnterCrashStateSubscription == null)
            {
                PrepareEnterCrashStateSubscription = MessageHub.Subscribe<PrepareEnterCrashStateMessage>(ForceMovingToCenter);
            }

            if (ResetTransitionToken == null)
            {
                ResetTransitionToken = MessageHub.Subscribe<CarResetTransitionsMessage>(ResetTransitions);
            }
        }

        void ResetTransitions(CarResetTransitionsMessage message)
        {
            CarAnimation.ResetAnimation();
        }

        /// <summary>
        /// A press counts only when no shift is running and its direction value differs from
        /// CurrentLane, so a side lane is never pushed further out. An accepted press adds a swerve
        /// to the daily quest and starts either the auto-return or the single-step coroutine.
        /// </summary>
        void ChangeLane(CarControlPressedMessage msg)
        {
            if (!IgnoreInput && CurrentLane != (int)msg.Direction)
            {
                userAccount.DailyQuestProgressStorage.SwervesAmount++;
                if (userAccount.OptionsSettings.AutoLaneCentre)
                {
                    StartCoroutine(Co_TriggerLaneShiftAutoReturn(msg.Direction));
                }
                else
                {
                    StartCoroutine(Co_TriggerLaneShift(msg.Direction));
                }
            }

            // Example: at lane 1 a -1 press starts a shift-in; a second -1 press within 0.5 still
            // sees lane 1, so the shift is stopped before it updates the lane, the animation is
            // reset and the double-tap coroutine takes the car to lane -1.
            if (!userAccount.OptionsSettings.AutoLaneCentre)
            {
                if (TimeProvider.Time - LastTap <= DoubleTapThreshold)
                {
                    if (CurrentLane != 0)
                    {
                        if (msg.Direction == LastTapDir && CurrentLane != (int)msg.Direction)
                        {
                            StopAllCoroutines();
                            CarAnimation.ResetZRotation();
                            CarAnimation.StopAllTransitions();
                            StartCoroutine(Co_TriggerLaneShiftDoubleTap());
                        }
                    }
                }
                LastTap = TimeProvider.Time;
                LastTapDir = msg.Direction;
            }
        }

        /// <summary>
        /// Control input is dropped separately, by ForceMovingToCenter or OnDestroy.
        /// </summary>
        void CleanUp(EnterCrashStateMessage msg)
        {
            UnsubscribeMessages();
            CarAnimation.StopAllTransitions();
            CarAnimation.StopAllModifier();
        }

        /// <summary>
        /// Controls are removed first so no press can start a shift during the return to centre.
        /// </summary>
        void ForceMovingToCenter(PrepareEnterCrashStateMessage obj)
        {
            UnsubscribeControls();
            if (CurrentLane != 0)
            {
                TriggerLaneShiftIn(CurrentLane < 0 ? true : false);
            }
        }

        /// <summary>
        /// CurrentLane stays 0, and IsMirrored is evaluated at lane 0 both times, so the shift out
        /// and the shift back in mirror the same way.
        /// </summary>
        IEnumerator Co_TriggerLaneShiftAutoReturn(CarDirection dir)
        {
            IgnoreInput = true;
            TriggerLaneShiftOut(IsMirrored(dir));
            yield return new WaitForSeconds(CarAnimation.AnimationSettings.Transitions[(int)CarAninmationTransitions.LaneShiftOut].Duration);

            TriggerOutOfControlEffect();
            yield return new WaitForSeconds(CarAnimation.AnimationSettings.Modifiers[(int)CarAninmationModifier.OutOfControl].Duration);
            TriggerLaneShiftIn(IsMirrored(dir));
            yield return new WaitForSeconds(CarAnimation.AnimationSettings.Transitions[(int)CarAninmationTransitions.LaneShiftIn].Duration);
            IgnoreInput = false;
            LaneState = CarLaneState.Center;
        }

        /// <summary>
        /// The lane updates only after every wait, so a StopAllCoroutines mid-shift leaves it
        /// unchanged. E.g. lane 0 with direction value 1 gets a shift-out plus out-of-control and
        /// ends at 1; lane 1 with value -1 gets only a shift-in and ends at 0.
        /// </summary>
        IEnumerator Co_TriggerLaneShift(CarDirection dir)
        {
            IgnoreInput = true;
            if(CurrentLane == 1 || CurrentLane == -1)
            {
                TriggerLaneShiftIn(IsMirrored(dir));
                yield return new WaitForSeconds(CarAnimation.AnimationSettings.Transitions[(int)CarAninmationTransitions.LaneShiftIn].Duration);
            }
            else
            {
                TriggerLaneShiftOut(IsMirrored(dir));
                yield return new WaitForSeconds(CarAnimation.AnimationSettings.Transitions[(int)CarAninmationTransitions.LaneShiftOut].Duration);

                TriggerOutOfControlEffect();
                yield return new WaitForSeconds(CarAnimation.AnimationSettings.Modifiers[(int)CarAninmationModifier.OutOfControl].Duration);
            }
            IgnoreInput = false;
            CurrentLane += (int)dir;
        }

        /// <summary>
        /// The lane is set at once, and the shift-out is mirrored when heading to -1. The wait
        /// scales the settings duration by LaneShiftDurationMultiplier, then Idle (transition 0)
        /// plays before input is released. At lane 0 only the waits run.
        /// </summary>
        IEnumerator Co_TriggerLaneShiftDoubleTap()
        {
            IgnoreInput = true;
            if(CurrentLane == -1)
            {
                TriggerLaneShiftOut(false);
                CurrentLane = 1;
            }
            else if (CurrentLane == 1)
            {
                TriggerLaneShiftOut(true);
                CurrentLane = -1;
            }
            yield return new WaitForSeconds(CarAnimation.AnimationSettings.Transitions[(int)CarAninmationTransitions.LaneShiftOut].Duration * CarAnimation.LaneShiftDurationMultiplier);
            CarAnimation.GoToTransition(0);
            yield return new WaitForSeconds(CarAnimation.AnimationSettings.Transitions[(int)CarAninmationTransitions.Idle].Duration);
            IgnoreInput = false;
        }

        /// <summary>
        /// At centre the press decides (Left is mirrored); off centre the side decides, so at lane
        /// -1 every shift is mirrored.
        /// </summary>
        private bool IsMirrored(CarDirection dir)
        {
            if (CurrentLane == 0)
                return dir == CarDirection.Left;
            else
                return CurrentLane < 0;
        }

        /// <summary>
        /// Gravel_Hit starts at a random offset between 0 and 0.3. With the AudioController class,
        /// each Play throws until its prefab load has completed.
        /// </summary>
        private void TriggerLaneShiftIn(bool isMirrored)
        {
            MessageHub.Publish(new TriggerCameraTransitionMessage(this, 0, isMirrored));
            CarAnimation.GoToTransition((int)CarAninmationTransitions.LaneShiftIn, isMirrored);

            //Sound
            AudioController.Play("LaneShift_Dirt");
            AudioController.Play("LaneShift_Break");
            AudioController.Play(AudioItems.Gravel_Hit, offset: UnityEngine.Random.Range(0.0f, 0.3f));

            LaneState = CarLaneState.MovingIn;
        }

        private void TriggerLaneShiftOut(bool isMirrored)
        {
            MessageHub.Publish(new TriggerCameraTransitionMessage(this, 1, isMirrored));
            CarAnimation.GoToTransition((int)CarAninmationTransitions.LaneShiftOut, isMirrored);

            //Sound
            AudioController.Play("LaneShift_Dirt");
            AudioController.Play("LaneShift_Break");
            AudioController.Play(AudioItems.Gravel_Hit, volume: 1f, offset: UnityEngine.Random.Range(0.0f, 0.3f));

            //Trigger power ups
            foreach (IPowerupView power in CarModel.UnlockedPowerUpPerId.Values)
            {
                // Activated at 75% of the car's half-width on x, positive when mirrored, with the
                // flag passed inverted: extents.x of 2 gives x = 1.5 when mirrored and -1.5
                // otherwise.
                if(power.ShiftPowerUp)
                {
                    Vector3 localPos = Vector3.zero;

                    float posX;
                    if(isMirrored)
                    {
                        posX = CarView.Bounds.extents.x * 0.75f;
                    }
                    else
                    {
                        posX = -(CarView.Bounds.extents.x * 0.75f);
                    }
                    localPos.x = posX;

                    power.Activate(CarView, !isMirrored, localPos);
                }
            }

            LaneState = CarLaneState.MovingOut;
        }

        private void TriggerOutOfControlEffect()
        {
            CarAnimation.TriggerModifier((int)CarAninmationModifier.OutOfControl);
            LaneState = CarLaneState.Out;
        }

        /// <summary>
        /// Coroutines stop first so no running shift outlives the handler; both unsubscribe methods
        /// tolerate a missing hub and already-cleared tokens.
        /// </summary>
        public void OnDestroy()
        {
            StopAllCoroutines();
            UnsubscribeMessages();
            UnsubscribeControls();
        }

        /// <summary>
        /// Nulling the token lets a later Initialize subscribe to controls again.
        /// </summary>
        void UnsubscribeControls()
        {
            if (MessageHub != null)
            {
                if (CarControlPressedSubscription != null)
                {
                    MessageHub.Unsubscribe<CarControlPressedMessage>(CarControlPressedSubscription);
                    CarControlPressedSubscription = null;
                }
            }
        }

        void UnsubscribeMessages()
        {
            if (MessageHub != null)
            {
                if (PrepareEnterCrashStateSubscription != null)
                {
                    MessageHub.Unsubscribe<PrepareEnterCrashStateMessage>(PrepareEnterCrashStateSubscription);
                    PrepareEnterCrashStateSubscription = null;
                }

                if (EnterCrashStateSubscription != null)
                {
                    MessageHub.Unsubscribe<EnterCrashStateMessage>(EnterCrashStateSubscription);
                    EnterCrashStateSubscription = null;
                }

                if (ResetTransitionToken != null)
                {
                    MessageHub.Unsubscribe<CarResetTransitionsMessage>(ResetTransitionToken);
                    ResetTransitionToken = null;
                }
            }
        }

        public void SetCarAnimation(CarAnimation carAni)
        {
            CarAnimation = carAni;
        }
    }
}
