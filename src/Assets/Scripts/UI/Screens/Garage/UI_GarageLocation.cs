/*
 * Shows or hides a garage location panel through animator flags. Show plays the In state only for
 * an unlocked zone and sets the button's Locked flag from the garage unlock, while Hide turns In
 * off.
 */
namespace Crashers
{
    using System;
    using Happy.Localization;
    using Happy.Messages;
    using UnityEngine;
    using Zenject;

    public class UI_GarageLocation : MonoBehaviour
    {
        [Inject]
        private IHappyMessengerHub MessengerHub;
        [Inject]
        private IUnlockSystem<UnlockId> UnlockSystem;
        [Inject]
        private IPopupSystem PopupSystem;
        [Inject]
        private UserAccount UserAccount;
        [Inject]
        private ILocaTagStorage LocaTagStorage;

        public Animator MainAnimator;
        public Animator ButtonStateAnimator;
        
        [SerializeField]
        private UI_HighlightStar HighlightStar;
        
        bool inTransition;
        
        private bool IsShown;

        private bool CanBeVisible{ get { return true; } }
        
        /// <summary>
        /// Starts as a no-op so that invoking it needs no subscriber.
        /// </summary>
        public Action<int> OnDarkWebPressed = index => { };

        public void Show( ZoneInfo zoneInfo)
        {
            // The highlight star is hidden on every Show call, even for a locked zone, which
            // otherwise changes nothing.
            HighlightStar.Hide();

            bool isUnlocked = zoneInfo.Unlocked;

            if (CanBeVisible)
            {
                if (isUnlocked)
                {
                    IsShown = true;
                    MainAnimator.SetBool("In", true);

                    if( !this.UnlockSystem.IsUnlocked( UnlockId.GarageUnlocked ) )
                    {
                        ButtonStateAnimator.SetBool("Locked", true);
                    }
                    else
                    {
                        ButtonStateAnimator.SetBool("Locked", false);
                    }
                }
                
                
            }
        }

        public void Hide()
        {
            IsShown = false;

            MainAnimator.SetBool("In", false);

        }
    }
}
