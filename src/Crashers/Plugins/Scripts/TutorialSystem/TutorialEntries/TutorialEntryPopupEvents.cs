/*
 * Part of TutorialEntry that turns the hub's PopupOpenMessage into a ready event for the car
 * health popup; its subscription token is kept with the other state tokens.
 */
using System;

namespace Crashers
{
    /// <summary>
    /// The popups the tutorials lead through.
    /// </summary>
    public partial class TutorialEntry
    {
        [Fraction.FractionEvent(Category = "Crashers/UI_API")]
        public event Action<UIPopoup_CarHealth> OnCarHealthPopupIsReady = (carHealthPopup) => { };

        partial void SubscribePopupMessages()
        {
            StateTokens.Add(m_messengerHub.Subscribe<PopupOpenMessage>(TriggerPopupOpened));
        }

        void TriggerPopupOpened(PopupOpenMessage message)
        {
            // Popups of any other type are ignored.
            var carHealthPopup = message.Popup as UIPopoup_CarHealth;
            if (carHealthPopup != null)
            {
                OnCarHealthPopupIsReady(carHealthPopup);
            }
        }
    }
}
