/*
 * Part of TutorialEntry that relays the race's interactable messages from the hub to the trees as
 * events: a hit with its timing and type, and the interactable that comes next. Both subscription
 * tokens join StateTokens.
 */
using System;

namespace Crashers
{
    /// <summary>
    /// The race's interactables (pedestrians, power-ups) for the race tutorials.
    /// </summary>
    public partial class TutorialEntry
    {
        [Fraction.FractionEvent(Category = "Crashers/Game_API")]
        public event InteractableHitDelegate OnInteractableHit = (timing, interactableType) => { };
        [Fraction.FractionEvent(Category = "Crashers/Game_API")]
        public event Action<InteractableData> OnInteractableIsNext = (interactable) => { };

        partial void SubscribeRaceMessages()
        {
            StateTokens.Add(m_messengerHub.Subscribe<InteractableHitMessage>(msg => OnInteractableHit(msg.HitTiming, msg.InteractableType)));
            StateTokens.Add(m_messengerHub.Subscribe<InteractableIsNextMessage>(msg => OnInteractableIsNext(msg.Interactable)));
        }
    }
}
