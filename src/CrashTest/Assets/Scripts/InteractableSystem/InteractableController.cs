/*
 * Spawns a track's interactables into a model, marks which pedestrians the car's powerup will kill
 * and queues everything in track order. Each Update looks at the front of the queue: as the car
 * nears an item it may be pre-marked or powerup-killed, and once reached it is scored and
 * dequeued. The model is then told which item is next. A subscription made at spawn activates the
 * first item when a FinishCarPornMessage arrives and is dropped on the first activation. The
 * nested Factory builds instances through the Zenject container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Happy.Messages;
using System.Linq;
using Feedback = Happy.Feedback_.Feedback;

namespace Crashers
{
    public class InteractableController : IInteractableController
    {
        private const string LOG_TAG = "TrackInteractableController";
        /// <summary>
        /// Range used to apply powerup kills ahead of the car; POST_INTERACTABLE_SLOMO_DISTANCE is
        /// the range for the non-scoring collision pre-check.
        /// </summary>
        private const float PRE_INTERACTABLE_SLOMO_DISTANCE = 40f;
        private const float POST_INTERACTABLE_SLOMO_DISTANCE = 20f;
        private const float SLOMO_FACTOR = 0.1f;
        private const float SLOMO_EXPONENT = 3f;
        private InteractableModel TrackInteractableModel;
        /// <summary>
        /// Holds interactables sorted by PositionOffsetAlongTrack, so Peek always returns the next
        /// one the car reaches.
        /// </summary>
        private Queue<InteractableData> Queue;
        private IHappyMessengerHub MessengerHub;
        private HappyMessageSubscriptionToken FinishCarPornToken;

        public InteractableController(InteractableModel trackInteractableModel, IHappyMessengerHub messengerHub)
        {
            TrackInteractableModel = trackInteractableModel;
            Queue = new Queue<InteractableData>();
            MessengerHub = messengerHub;
        }

        ~InteractableController()
        {
            if(MessengerHub != null)
            {
                MessengerHub.Unsubscribe<FinishCarPornMessage>(FinishCarPornToken);
            }
        }

        public void SpawnInteractables(List<InteractableData> interactables, CarConfig carConfig)
        {
            AddToModel(interactables, carConfig);
            AddToQueue(interactables);
            // The handler activates the first queued item, and ActivateNextInteractable removes
            // this subscription on that first call.
            FinishCarPornToken = MessengerHub.Subscribe<FinishCarPornMessage>(msg =>
            {
                ActivateNextInteractable();
            });
        }

        private void AddToModel(List<InteractableData> interactables, CarConfig carConfig)
        {
            int pedCount = 0;
            foreach (var trackInteractable in interactables)
            {
                if (trackInteractable.Type == InteractableType.EmptyPedestrian) pedCount++;
            }

            // Number of pedestrians to mark, truncated toward zero: a Ped stat of 0.5 with 4
            // pedestrians gives 2.
            int activeCount = (int) (carConfig.Stats.GetStatValue(StatId.Ped) * pedCount);
            float shareCounter = 0f;

            foreach (var interactable in interactables)
            {
                Feedback.Log(LOG_TAG, "Spawning {0} at {1} / {2}", interactable.Type, interactable.PositionOffsetAlongTrack, interactable.PositionOffsetToSide);
                if (carConfig != null)
                {
                    // Reset first so only the share counter below decides the flag.
                    interactable.PUPWillKill = false;
                    if (interactable.Type == InteractableType.EmptyPedestrian)
                    {
                        // Adds activeCount/pedCount per pedestrian and marks one each time the
                        // total reaches 1. With 4 pedestrians and 2 active, it adds 0.5 each time,
                        // so the 2nd and 4th are marked.
                        shareCounter += 1.0f / pedCount * activeCount;
                        if (shareCounter >= 1)
                        {
                            shareCounter -= 1;
                            interactable.PUPWillKill = true;
                        }
                    }                    
                }
                TrackInteractableModel.Add(interactable);
            }
        }

        private void AddToQueue(List<InteractableData> interactables)
        {
            // OrderBy is stable, so items at equal track offsets keep their list order.
            var orderedInteractables = interactables.OrderBy(i => i.PositionOffsetAlongTrack);

            foreach (var interactable in orderedInteractables)
            {
                Queue.Enqueue(interactable);
            }
        }

        private InteractableData NextInteractable
        {
            get
            {
                return Queue.Peek();
            }
        }

        private bool HasNextInteractable
        {
            get
            {
                return Queue.Count > 0;
            }
        }

        public void Update(TrackModel trackModel, float carXPosition, float carWidth, CarLaneState carLaneState, CarConfig carConfig)
        {
            // With ranOverCheck false, no scoring branch runs. This only sets BeenHit on hittable
            // items, which stops HandlePowerupEffect from killing them later.
            if (HasNextInteractable && NextInteractable.IsInRangeFromCar(trackModel, POST_INTERACTABLE_SLOMO_DISTANCE))
            {
                HandlePossibleCollision(NextInteractable, 0f, carWidth, carConfig, false);
            }
                      
            if (HasNextInteractable && NextInteractable.IsInRangeFromCar(trackModel, PRE_INTERACTABLE_SLOMO_DISTANCE))
            {
                HandlePowerupEffect(NextInteractable);
            }

            // A loop rather than an if, so several items reached in the same frame are all scored
            // before the next frame.
            while (HasNextInteractable && NextInteractable.IsInRangeFromCar(trackModel, 0f))
            {
                float currentNodeX = NextInteractable.PositionOffsetToSide;
                // Lateral gap between car and item, compared against fractions of carWidth in
                // HandlePossibleCollision.
                float currentCurveHighScore = Mathf.Abs(carXPosition - currentNodeX);
                InteractableData currentNode = NextInteractable;
                var isInside = currentNode.PositionOffsetToSide < -0.5f || currentNode.PositionOffsetToSide > 0.5f;
                if ((isInside && carLaneState == CarLaneState.MovingIn) || (!isInside && carLaneState == CarLaneState.MovingOut))
                {
                    // Narrows or widens the effective width depending on lane movement. A width of
                    // 2 becomes 1.76 or 3.76.
                    carWidth *= 0.88f;
                }
                else if ((isInside && carLaneState == CarLaneState.MovingOut) || (!isInside && carLaneState == CarLaneState.MovingIn))
                {
                    carWidth *= 1.88f;
                }

                if (currentNode.Type != InteractableType.EmptyPedestrian && currentNode.Type != InteractableType.EmptyPowerup && currentNode.Type != InteractableType.None)
                {

                    if ((isInside && carLaneState == CarLaneState.Out && ((currentNodeX < 0 && carXPosition < 0) || (currentNodeX > 0 && carXPosition > 0))) ||
                        (!isInside && (carLaneState == CarLaneState.In)))
                    {
                        // For hittable types in these lane states, the gap is forced to 0, so the
                        // item scores a perfect hit.
                        currentCurveHighScore = 0;
                    }
                }

                HandlePossibleCollision(NextInteractable, currentCurveHighScore, carWidth, carConfig, true);
                HandlePowerupEffect(NextInteractable);
                GotoNextInteractable();
            }
        }

        private void HandlePossibleCollision(InteractableData interactable, float distanceFromCar, float carWidth, CarConfig carConfig, bool ranOverCheck)
        {
            if (interactable.CanHit)
            {
                // With a width of 2, a gap under 0.5 is a perfect hit and under 1 is a hit.
                // Anything else counts as missed. Items already ShotAt skip scoring but are still
                // marked BeenHit.
                if (distanceFromCar < carWidth / 4 && ranOverCheck != false && !interactable.ShotAt)
                {
                    TrackInteractableModel.PerfectHit(interactable);
                }
                else if (distanceFromCar < carWidth / 2 && ranOverCheck != false && !interactable.ShotAt)
                {
                    TrackInteractableModel.Hit(interactable);
                }
                else if (ranOverCheck && !interactable.ShotAt)
                {
                    TrackInteractableModel.Missed(interactable);
                }
                interactable.BeenHit = true;
            }
        }

        private void HandlePowerupEffect(InteractableData interactable)
        {
            // Skips items already marked by a collision, so each one is killed at most once.
            if (interactable.PUPWillKill && !interactable.BeenHit)
            {
                TrackInteractableModel.PerfectHit(interactable, false);
                interactable.BeenHit = true;
            }
        }

        private void GotoNextInteractable()
        {
            // Dequeue must come first so the model is handed the following item, not the one just
            // passed.
            Queue.Dequeue();
            ActivateNextInteractable();
        }

        private void ActivateNextInteractable()
        {
            // Runs on every activation, so the spawn-time subscription is removed the first time
            // any item is activated.
            MessengerHub.Unsubscribe<FinishCarPornMessage>(FinishCarPornToken);
            if(HasNextInteractable)
            {
                TrackInteractableModel.SetNextInteractable(NextInteractable);
            }
        }

        public class Factory : IInteractableControllerFactory
        {
            private DiContainer Container;

            public Factory(DiContainer container)
            {
                Container = container;
            }

            public IInteractableController Create(InteractableModel model)
            {
               // Only the model is passed explicitly; the container resolves the messenger hub.
               return Container.Instantiate<InteractableController>(new object[] { model });
            }
        }
    }
}
