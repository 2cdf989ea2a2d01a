/*
 * Stores one track's interactables and reports what happens to them. Add numbers each entry and
 * raises OnInteractableAdded. Hit, PerfectHit and Missed publish an InteractableHitMessage and
 * record HitTiming on the entry; Hit and PerfectHit also raise their event with an audio flag.
 * SetNextInteractable only publishes InteractableIsNextMessage.
 */
using System;
using System.Collections.Generic;
using Zenject;
using Happy.Messages;

namespace Crashers
{
    public class InteractableModel
    {
        public List<InteractableData> Interactables { get; private set; }

        private IHappyMessengerHub MessengerHub;
        /// <summary>
        /// These events start with empty delegates, so raising them without subscribers does not
        /// throw.
        /// </summary>
        public event Action<InteractableData> OnInteractableAdded = delegate { };
        public event Action<InteractableData, bool> OnHit = delegate { };
        public event Action<InteractableData, bool> OnPerfectHit = delegate { };

        /// <summary>
        /// Ids start at 1 for each model instance: the first Add assigns 1 and the next assigns 2.
        /// </summary>
        private int LastInteractableId = 0; 

        public class Factory : Factory<InteractableModel>
        {
            
        }

        public InteractableModel(IHappyMessengerHub messengerHub)
        {
            Interactables = new List<InteractableData>();
            MessengerHub = messengerHub;
        }

        public void Add(InteractableData interactable)
        {
            interactable.Id = LastInteractableId + 1;
            LastInteractableId = interactable.Id;
            Interactables.Add(interactable);
            OnInteractableAdded(interactable);
        }

        public void Hit(InteractableData interactable, bool audio = true)
        {
            // The message is published before HitTiming is assigned, so message handlers still see
            // the entry's previous HitTiming.
            MessengerHub.Publish(new InteractableHitMessage(this, interactable, InteractableHitTiming.Good));
            interactable.HitTiming = InteractableHitTiming.Good;
            OnHit(interactable, audio);
        }


        public void PerfectHit(InteractableData interactable, bool audio = true)
        {
            MessengerHub.Publish(new InteractableHitMessage(this, interactable, InteractableHitTiming.Perfect));
            interactable.HitTiming = InteractableHitTiming.Perfect;
            OnPerfectHit(interactable, audio);
        }

        public void Missed(InteractableData interactable)
        {
            MessengerHub.Publish(new InteractableHitMessage(this, interactable, InteractableHitTiming.Missed));
            interactable.HitTiming = InteractableHitTiming.Missed;
        }

        public void SetNextInteractable(InteractableData interactable)
        {
            MessengerHub.Publish(new InteractableIsNextMessage(this, interactable));
        }
    }
}
