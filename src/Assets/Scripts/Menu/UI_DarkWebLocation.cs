/*
 * Drives the map button that leads to the dark-web menu state. Show, called with the current zone,
 * plays the intro animation and sets the button's Locked animator flag from the dark-web unlock.
 * It then decides whether to show a highlight star, either for spare materials or for a newly
 * reachable sponsor, which it also persists as seen. GoToDarkWeb and GoToPowerups publish
 * state-change messages, or GoToDarkWeb shows a locked popup instead. An offer requested through
 * ShowOffer while hidden is stored, counted down in FixedUpdate and started by the next Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Happy.Feedback_;
using Happy.GameStates;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class UI_DarkWebLocation : MonoBehaviour
    {
        [Inject] IHappyMessengerHub MessengerHub;
        [Inject] IUnlockSystem<UnlockId> UnlockSystem;
        [Inject] IPopupSystem PopupSystem;
        [Inject] UserAccount UserAccount;
        [Inject] Happy.Localization.ILocaTagStorage LocaTagStorage;

        public Animator MainAnimator;
        public Animator ButtonStateAnimator;

        [SerializeField]
        private GameObject DurationObject;
        [SerializeField]
        private UI_SecondsCounter DurationCounter;

        [SerializeField]
        private UI_HighlightStar HighlightStar;

        /// <summary>
        /// Defaults to an empty delegate so it can be invoked without a null check; both navigation
        /// methods pass -1.
        /// </summary>
        public Action<int> OnDarkWebPressed = (index) => { };

        /// <summary>
        /// Coroutine, so it only runs when started as one; the Powerups page preselection is
        /// published only after the state-change message reports success.
        /// </summary>
        public IEnumerator GoToPowerups()
        {
            OnDarkWebPressed(-1);
            MessengerHub.Publish(new HideShopSpecialOfferMsg(this, true));
            var msg = new GotoGSMState<Crashers.GameStates.Menu.MenuStateId>(this, Crashers.GameStates.Menu.MenuStateId.DarkWeb, true);
            MessengerHub.Publish(msg);
            yield return msg.WaitForSuccess();
            MessengerHub.Publish(new PreSelectDarkWebPageMessage(this, DarkWebPages.Powerups));
        }

        public void GoToDarkWeb()
        {
            OnDarkWebPressed(-1);
            MessengerHub.Publish(new HideShopSpecialOfferMsg(this, true));
            // Even when the dark web is unlocked, a press is ignored while the Locked animator
            // flag is still set; Show is what clears that flag.
            if (UnlockSystem.IsUnlocked(UnlockId.DarkwebUnlocked))
            {
                if (ButtonStateAnimator.GetBool("Locked"))
                {
                    return;
                }
                MessengerHub.Publish(new GotoGSMState<Crashers.GameStates.Menu.MenuStateId>(this, Crashers.GameStates.Menu.MenuStateId.DarkWeb, true));
            }
            else
            {
                // Locked path: fills the CAMPAIGN_EVENT tag with the account's dark-web unlock
                // event before the predefined popup is shown, and gives the popup a single OK
                // button that closes it.
                var popup = PopupSystem.GetPredefinedPopupInfo("DarkwebLocked");
                LocaTagStorage.SetLocaTag("CAMPAIGN_EVENT", UserAccount.GetRaceUnlockDarkwebEvent());
                popup.PopupButtonTextIds = new List<string>{ "UI_OK"};
                // The callback casts to UIPopupButtonText and uses Buttons[0], so this predefined
                // popup must be of that type and have at least one button.
                PopupSystem.ShowPopup(popup, Crashers.GameStates.Menu.MenuStateId.ZoneMap,(UIPopupBase popupBase) => {
                    var popupButtonText = popupBase as UIPopupButtonText;
                    popupButtonText.Buttons[0].onClick.AddListener(() => {
                        popupButtonText.Close();
                    });

                });
            }
        }

        /// <summary>
        /// Seconds left on an offer deferred by ShowOffer; only decremented while m_offerAvailable
        /// is set.
        /// </summary>
        float m_offerDurationLeft;
        bool m_offerAvailable;

        void FixedUpdate()
        {
            if (m_offerAvailable == false)
            {
                return;
            }

            m_offerDurationLeft -= Time.deltaTime;
        }

        /// <summary>
        /// Always true, so Show gates only on the zone being unlocked.
        /// </summary>
        private bool CanBeVisible
        {
            get
            {
                bool isValidState = true;
                return isValidState;
            }
        }

        bool inTransition;

        private bool IsShown;
        /// <summary>
        /// Does nothing unless the zone is unlocked. The star is hidden first so that it stays
        /// hidden unless one of the checks below shows it.
        /// </summary>
        public void Show(ZoneInfo zoneInfo)
        {
            HighlightStar.Hide();

            var zoneUnlocked = zoneInfo.Unlocked;

            if (CanBeVisible)
            {
                if (zoneUnlocked)
                {
                    IsShown = true;
                    MainAnimator.SetBool("In", true);
                    if (!UnlockSystem.IsUnlocked(UnlockId.DarkwebUnlocked))
                    {
                        ButtonStateAnimator.SetBool("Locked", true);
                    }
                    else if (UnlockSystem.IsUnlocked(UnlockId.DarkwebUnlocked))
                    {
                        ButtonStateAnimator.SetBool("Locked", false);
                        bool hasShownHighlight = false;

                        // Any non-legendary material with an amount of 3 or more shows the star
                        // and skips the sponsor search.
                        foreach(var material in UserAccount.Materials)
                        {
                            if (material.Value.Rarity != RarityId.Legendary && material.Value.Amount >= 3)
                            {
                                HighlightStar.Show();
                                hasShownHighlight = true;
                                break;
                            }
                        }

                        if (!hasShownHighlight)
                        {
                            //Now we need to iterate over all current sponsors and decide if we have a new thing!
                            foreach (var sponsor in UserAccount.AvailableSponsors)
                            {
                                // FirstInstall is the fallback for an unknown sponsor id and ends
                                // the whole search with a logged error; sponsors mapped to
                                // SponsorUnlockDefaultUnlocked are skipped.
                                var id = SponsorUnlockId(sponsor.Id);

                                if (id == UnlockId.FirstInstall)
                                {
                                    Debug.LogError("Sponsor not found in unlock list!");
                                    break;
                                }

                                if (id == UnlockId.SponsorUnlockDefaultUnlocked)
                                {
                                    continue;
                                }

                                if (UnlockSystem.IsLocked(id))
                                {
                                    bool isLocked = false;
                                    // A sponsor whose UnlockAfterRace is exactly 39 is judged by
                                    // the main unlock of its named zone, and an unknown zone name
                                    // leaves the flag false. Any other sponsor sets the flag when
                                    // it belongs to this zone's weight class and its race is below
                                    // the zone's MainLocationProgress, for example race 3 with
                                    // progress 5.
                                    if (sponsor.UnlockAfterRace == 39f)
                                    {
                                        switch (sponsor.UnlockInZone)
                                        {
                                            case "Light":
                                                isLocked = UnlockSystem.IsLocked(UnlockId.LightMainUnlocked);
                                                break;
                                            case "Middle":
                                                isLocked = UnlockSystem.IsLocked(UnlockId.MiddleMainUnlocked);
                                                break;
                                            case "Cruiser":
                                                isLocked = UnlockSystem.IsLocked(UnlockId.CruiserMainUnlocked);
                                                break;
                                        }
                                        
                                    }
                                    else
                                    {
                                        if (sponsor.UnlockInZone == zoneInfo.WeightClass && sponsor.UnlockAfterRace < zoneInfo.MainLocationProgress)
                                        {
                                            isLocked = true;
                                        }
                                    }

                                    // Only the first matching sponsor is handled: the star is
                                    // shown, its seen unlock is persisted, and the loop ends.
                                    if (isLocked)
                                    {
                                        //we've got this one!
                                        HighlightStar.Show();

                                        //Save our new unlock
                                        MessengerHub.Publish(new ChangePersistentUnlockMsg(this, id.ToString(), ChangePersistentUnlockMsg.PersistentUnlockChangeType.Add));
                                        break;
                                    }
                                    
                                }
                            }
                        }

                    }

                    // A pending offer starts here with its remaining time floored to whole
                    // seconds; for example, 47.5 seconds left starts the counter at 47. The flag
                    // is then cleared so FixedUpdate stops counting and later Show calls do not
                    // restart the offer.
                    if (m_offerAvailable)
                    {
                        DurationObject.SetActive(true);
                        DurationCounter.StartCountdown(Mathf.FloorToInt(m_offerDurationLeft), HideOffer);
                        m_offerAvailable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a sponsor id string to its seen-unlock id. Two ids map to
        /// SponsorUnlockDefaultUnlocked, and any unlisted id maps to FirstInstall, which Show
        /// treats as an error.
        /// </summary>
        UnlockId SponsorUnlockId(string sponsorId)
        {
            switch(sponsorId)
            {
                case "TheDisiniterestedCompany":
                    return UnlockId.SponsorUnlockDefaultUnlocked;
                case "FannysBatter":
                        return UnlockId.SponsorUnlockDefaultUnlocked;

                case "PipsqueakInvestmentsInc":
                    return UnlockId.SponsorUnlockSeenPipsqueakInvestmentsInc;
                case "WadEmbiggeningLtd":
                    return UnlockId.SponsorUnlockSeenWadEmbiggeningLtd;
                case "TheInternationalLaunderingCo":
                    return UnlockId.SponsorUnlockSeenTheInternationalLaunderingCo;
                case "GrossProfitInc":
                    return UnlockId.SponsorUnlockSeenGrossProfitInc;
                case "MagNuMoney":
                    return UnlockId.SponsorUnlockSeenMagNuMoney;
                case "GlobalDominationCorp":
                    return UnlockId.SponsorUnlockSeenGlobalDominationCorp;
                case "HumungousCo":
                    return UnlockId.SponsorUnlockSeenHumungousCo;
                case "WanKingTakeaway":
                    return UnlockId.SponsorUnlockSeenWanKingTakeaway;
                case "BigDickBurgers":
                    return UnlockId.SponsorUnlockSeenBigDickBurgers;
                case "Bazookas":
                    return UnlockId.SponsorUnlockSeenBazookas;
            }

            return UnlockId.FirstInstall;
        }

        public void Hide()
        {
            IsShown = false;
            MainAnimator.SetBool("In", false);
            // Hiding also deactivates the offer timer object.
            DurationObject.SetActive(false);
        }

        /// <summary>
        /// While hidden, the offer is only stored for the next Show; while shown, the counter
        /// starts at once with HideOffer passed as its callback.
        /// </summary>
        public void ShowOffer(int durationInSeconds)
        {
            if (IsShown == false)
            {
                m_offerDurationLeft = durationInSeconds;
                m_offerAvailable = true;
                return;
            }

            DurationObject.SetActive(true);
            DurationCounter.StartCountdown(durationInSeconds, HideOffer);
        }

        private void HideOffer()
        {
            DurationObject.SetActive(false);
        }
    }
}
