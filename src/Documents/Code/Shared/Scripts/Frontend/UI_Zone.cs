/*
 * One zone page of the zone map. SetZoneInfo is the main entry point. It stores the zone and hands
 * it to the indicator and to the race-location slots. It then sets the name, the ownership level
 * and lock label and, for unlocked zones, the cash bonus and the ownership percentage. When
 * ownership changed since last time, a coroutine counts the percentage up or down, waits out the
 * tutorial, then shows share popups and marks the ownership as checked on the map. ConnectEvents
 * and DisconnectEvents must be called in pairs to wire the indicator, the race locations and a
 * power-equip subscription. Show and Hide drive the animators and child locations.
 */
using Crashers;
using Crashers.GameStates;
using Foundation;
using Happy;
using Happy.Feedback_;
using Happy.Messages;
using Happy.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class UI_Zone : MonoBehaviour
    {
        public UIZoneMap_Fraction UIZoneMap_Fraction;
        /// <summary>
        /// Null until SetZoneInfo succeeds; SetupButtons, RefreshAfterPUP, SelectOwnershipLevel and
        /// the popup coroutine all read it.
        /// </summary>
        public ZoneInfo ZoneInfo { get; private set; }

        [Inject] private IAudioController AudioController;
        [Inject] private IPopupSystem PopupSystem;
        [Inject] private UserAccount UserAccount;
        [Inject] private IHappyMessengerHub MessageHub;
        [Inject] private ZoneMap ZoneMap;
        /// <summary>
        /// Indexed by LocationData.Slot when a zone's locations are assigned.
        /// </summary>
        public List<UI_RaceLocation> UI_RaceLocations = new List<UI_RaceLocation>();
        public UI_GarageLocation UI_GarageLocation;
        public UI_ZoneIndicator UI_ZoneIndicator;
        public Animator OwnershipAnimator;
        public Animator AnimatorZoneKnob;
        public List<HappyText> TxtsOwnershipCenterPerLevel;
        public List<HappyText> TxtsZoneNamePerLevel;
        public HappyText TxtCashBonus;
        public HappyDuochromeImage ImgCashBonusIcon;
        public HappyText TxtLocked;

        [SerializeField]
        private float WaitTimeToOwnershipAnimation = 3;

        [SerializeField]
        private float OwnershipAnimationTime = 1.5f;

        /// <summary>
        /// 0 for a locked zone, otherwise 1–3 from CalculateOwnershipLevel.
        /// </summary>
        private int CurrentOwnershipLevel = 0;
        /// <summary>
        /// Kept from ConnectEvents so that DisconnectEvents can unsubscribe the same subscription.
        /// </summary>
        private HappyMessageSubscriptionToken EquippedUpdateSubscription;

        public HappyButton LeftButton, RightButton;

        public void DisconnectEvents()
        {
            // Mirrors ConnectEvents; calling Connect twice without Disconnect would attach every
            // handler twice.
            UI_ZoneIndicator.OnZoneSelected -= UIZoneMap_Fraction.SelectZone;
            for (int i = 0; i < UI_RaceLocations.Count; i++)
            {
                UI_RaceLocations[i].OnRaceLocationSelected -= UIZoneMap_Fraction.SelectRaceLocation;
            }
            MessageHub.Unsubscribe<SetEquipPowerMsg>(EquippedUpdateSubscription);
        }

        public void ConnectEvents()
        {
            UI_ZoneIndicator.OnZoneSelected += UIZoneMap_Fraction.SelectZone;
            for (int i = 0; i < UI_RaceLocations.Count; i++)
            {
                UI_RaceLocations[i].OnRaceLocationSelected += UIZoneMap_Fraction.SelectRaceLocation;
            }
            EquippedUpdateSubscription = MessageHub.Subscribe<SetEquipPowerMsg>(RefreshAfterPUP);
        }

        private void SetupButtons()
        {
            // Tracks whether any unlocked zone sits on either side of this one and is still below
            // the top ownership level.
            bool hasMoreLight = false, hasMoreHeavy = false;

            int currentZoneIndex = UIZoneMap_Fraction.ZoneIdToIndex(ZoneInfo.WeightClass);

            foreach (KeyValuePair<string, ZoneInfo> zone in UserAccount.Zones)
            {
                int indexToCheck = UIZoneMap_Fraction.ZoneIdToIndex(zone.Key);
                var zoneInfo = zone.Value;

                // CalculateOwnershipLevel(100) is 3, so this matches unlocked zones under 80%; a
                // zone at 60% is level 2 and counts.
                if(zoneInfo.Unlocked && CalculateOwnershipLevel(zoneInfo.CurrentOwnership) < CalculateOwnershipLevel(100))
                { 
                    if (indexToCheck < currentZoneIndex)
                    {
                        hasMoreLight = true;
                    }
                    if (indexToCheck > currentZoneIndex)
                    {
                        hasMoreHeavy = true;
                    }
                }
            }

            for (int i = 0; i < TxtsZoneNamePerLevel.Count; i++)
            {
                // Each level's name text is expected to have child objects named "ButtonRight" and
                // "ButtonLeft".
                HappyButton buttonRight = TxtsZoneNamePerLevel[i].transform.FindChild("ButtonRight").GetComponent<HappyButton>();
                HappyButton buttonLeft = TxtsZoneNamePerLevel[i].transform.FindChild("ButtonLeft").GetComponent<HappyButton>();

                // The zone with weight class "Light" hides its left button and "Heavy" hides its
                // right one.
                if (ZoneInfo.WeightClass == "Light")
                {
                    buttonLeft.gameObject.SetActive(false);
                }
                else if (ZoneInfo.WeightClass == "Heavy")
                {
                    buttonRight.gameObject.SetActive(false);
                }

                // The stars mark that the neighbouring side still has an unlocked zone below level
                // 3.
                if (hasMoreLight)
                {
                    buttonLeft.GetComponentInChildren<UI_HighlightStar>().Show();
                }
                if (hasMoreHeavy)
                {
                    buttonRight.GetComponentInChildren<UI_HighlightStar>().Show();
                }

                buttonLeft.onClick.AddListener(delegate { MoveLeft(); });
                buttonRight.onClick.AddListener(delegate { MoveRight(); });
            }
        }
        public void MoveLeft()
        {
            UIZoneMap_Fraction.ZoneSelectDragHandler.SelectPreviousPage();
        }

        public void MoveRight()
        {
            UIZoneMap_Fraction.ZoneSelectDragHandler.SelectNextPage();
        }

        private void RefreshAfterPUP(SetEquipPowerMsg obj)
        {
            // Runs when a power is equipped: the current car update is triggered, then campaign
            // locations are re-highlighted for this zone's weight class.
            this.UserAccount.TriggerCurrentCarUpdate();
            for (var i = 0; i < UI_RaceLocations.Count; i++)
            {
                if (UI_RaceLocations[i].LocationData != null && UI_RaceLocations[i].LocationData.Type == LocationData.LocationType.Campaign)
                {
                    UI_RaceLocations[i].CampaignHightlight(ZoneInfo.WeightClass, "MainLocation");
                }
            }
        }

        private void SetZoneNameTexts(string zoneName)
        {
            for (var i = 0; i < TxtsZoneNamePerLevel.Count; i++)
            {
                TxtsZoneNamePerLevel[i].text = zoneName;
            } 
        }

        private void SetOwnershipTexts(string ownershipText)
        {
            for (var i = 0; i < TxtsOwnershipCenterPerLevel.Count; i++)
            {
                TxtsOwnershipCenterPerLevel[i].text = ownershipText;
            }
        }

        private void SelectOwnershipLevel(int ownership)
        {
            // A locked zone always drives the animator to level 0, whatever its stored ownership.
            if (!ZoneInfo.Unlocked)
            {
                CurrentOwnershipLevel = 0;
            }
            else
            {
                CurrentOwnershipLevel = CalculateOwnershipLevel(ownership);
            }
            OwnershipAnimator.SetInteger("Lvl", CurrentOwnershipLevel);
        }

        public void UpdateCooldownTimes()
        {
            foreach (UI_RaceLocation raceLocation in UI_RaceLocations)
            {
                if (raceLocation.LocationData != null)
                {
                    raceLocation.UpdateCooldown();
                }
            }
        }

        private void SetCashBonus(bool bonusAvailable, float cashBonusPercentage)
        {
            if (bonusAvailable)
            {
                TxtCashBonus.gameObject.SetActive(true);
                // Example: a percentage of 0.15 shows "+15%".
                TxtCashBonus.text = "+" + (cashBonusPercentage * 100) + "%";
                ImgCashBonusIcon.gameObject.SetActive(true);
            }
            else
            {
                TxtCashBonus.gameObject.SetActive(false);
                ImgCashBonusIcon.gameObject.SetActive(false);
            }
        }

        private IEnumerator Co_ZoneOwnershipAnimation(int currentOwnership, int previousOwnership)
        {
            // Example: current 70 and previous 60 give a gain of 10 and 1.5 / 10 = 0.15 s per
            // step; a loss gives a negative delay, which is flipped below.
            float ownershipGain = currentOwnership - previousOwnership;
            float persentageChangeDelay = OwnershipAnimationTime / ownershipGain;

            bool doubleCheckedForStory = false;

            if (persentageChangeDelay < 0)
            {
                persentageChangeDelay *= -1;
            }

            // current minus gain equals the previous value, so the count starts from where
            // ownership was.
            SetOwnershipTexts((currentOwnership - ownershipGain) + "%");
            while(this.ZoneMap.IsBlockedByTutorial)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(WaitTimeToOwnershipAnimation);

            // Moves one percent per step toward the current value; for example, a gain of 10 shows
            // 61% … 70%. Integer inputs make the gain reach exactly 0.
            while (ownershipGain != 0f)
            {
                if (ownershipGain > 0f)
                {
                    ownershipGain--;
                }
                else
                {
                    ownershipGain++;
                }

                SetOwnershipTexts((currentOwnership - ownershipGain) + "%");
                yield return new WaitForSeconds(persentageChangeDelay);
            }

            // Leaves only after two checks in a row, one second apart, both find the tutorial not
            // blocking; a blocked check resets the flag.
            while (this.ZoneMap.IsBlockedByTutorial || !doubleCheckedForStory) {
                if (!doubleCheckedForStory && !this.ZoneMap.IsBlockedByTutorial)
                {
                    doubleCheckedForStory = true;
                }
                else
                {
                    doubleCheckedForStory = false;
                }
                yield return new WaitForSeconds(1);
            }

            // Runs on TaskManager.Instance rather than on this component.
            TaskManager.Instance.StartCoroutine(Co_LoadZonePopup(currentOwnership));
        }

        public IEnumerator Co_LoadZonePopup(int currentOwnership)
        {
            // Checked every frame until no popups are open on the zone map.
            while (this.UIZoneMap_Fraction.UI_ZoneMap.PopupsOpen > 0)
            {
                yield return null;
            }

            // Ownership is an int, so above 99 means 100%.
            if (currentOwnership > 99)
            {
                PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ShareZone");
                PopupSystem.ShowPopup(info, GameStateId.Menu, null, null);
            }

            // The last race must have an id containing "Special" and must have been won by the
            // player.
            if (this.UserAccount.LastRaceResult != null && this.UserAccount.LastRaceResult.RaceId.Contains("Special") && this.UserAccount.LastRaceResult.PlayerIsWinner)
            {
                PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ShareSpecialRace");
                PopupSystem.ShowPopup(info, GameStateId.Menu, null, null);
            }

            // Marks the ownership as checked after any popups, the same final step SetZoneInfo
            // takes when nothing changed.
            this.UIZoneMap_Fraction.UI_ZoneMap.SetCheckedOwnership(true, ZoneInfo);
        }

        public void SelectRacelocation(LocationData locationData)
        {
            for (int i = 0; i < UI_RaceLocations.Count; i++)
            {
                // A null locationData deselects every location.
                bool isMatch = locationData != null && UI_RaceLocations[i].LocationData != null && UI_RaceLocations[i].LocationData.Id == locationData.Id;
                UI_RaceLocations[i].Selected = isMatch;
            }
        }

        public void Show()
        {
            UI_ZoneIndicator.Selected = true;
            OwnershipAnimator.SetBool("In", true);
            AudioController.Play(AudioItems.District_Map_Start, null, 1, 0.6f, 0);

            for (int i = 0; i < UI_RaceLocations.Count; i++)
            {
                UI_RaceLocations[i].Show();
            }

            UI_GarageLocation.Show(ZoneInfo);
        }

        public void Hide()
        {
            UI_ZoneIndicator.Selected = false;

            // The indicator is deselected every time, but the animators and children are only
            // touched while this object is active.
            if (gameObject.activeSelf)
            {
                OwnershipAnimator.SetBool("In", false);

                for (int i = 0; i < UI_RaceLocations.Count; i++)
                {
                    UI_RaceLocations[i].Hide();
                }
                if(UI_GarageLocation != null)
                {
                    UI_GarageLocation.Hide();
                }
            }
        }

        public void SetZoneInfo(ZoneInfo zone, bool cashBonusAvailable, float cashBonusPercentage)
        {
            if(zone == null)
            {
                return;
            }

            // this == null uses Unity's overloaded equality, which is true for a destroyed object;
            // the log prints each check's result in this order.
            if (this == null || UI_ZoneIndicator == null || UI_RaceLocations == null || zone.LocationData == null || TxtLocked == null || UIZoneMap_Fraction == null || UIZoneMap_Fraction.UI_ZoneMap == null)
            {
                Debug.LogError("CRAS-9977  " + (this == null) + " " + (UI_ZoneIndicator == null) + " " + (UI_RaceLocations == null) + " " + (zone.LocationData == null) + " " + (TxtLocked == null) + " " + (UIZoneMap_Fraction == null) + " " + (UIZoneMap_Fraction == null || UIZoneMap_Fraction.UI_ZoneMap == null));
                return;
            }

            ZoneInfo = zone;
            UI_ZoneIndicator.ZoneInfo = zone;

            foreach (UI_RaceLocation raceLocation in UI_RaceLocations)
            {
                raceLocation.ZoneInfo = zone;
                // Every slot is cleared first, so slots with no location in the new zone stay
                // empty.
                raceLocation.LocationData = null;
            }

            if (zone.Unlocked)
            {
                foreach (KeyValuePair<string, LocationData> locationData in zone.LocationData)
                {
                    var location = locationData.Value;
                    var slot = location.Slot;

                    // A slot outside the list or holding a null entry is skipped.
                    if (UI_RaceLocations.Count > slot && UI_RaceLocations[slot] != null)
                    {
                        var raceLocation = UI_RaceLocations[location.Slot];
                        raceLocation.LocationData = location;
                        raceLocation.SetupCooldown();
                    }
                }
            }

            SetZoneNameTexts(zone.LocalizedZoneName);
            SelectOwnershipLevel(zone.CurrentOwnership);

            TxtLocked.gameObject.SetActive(!zone.Unlocked);
            if (!zone.Unlocked)
            {
                // A locked zone always shows 0% and is marked as checked at once.
                SetOwnershipTexts("0%");
                UIZoneMap_Fraction.UI_ZoneMap.SetCheckedOwnership(true, ZoneInfo);
            }
            else
            {
                SelectOwnershipLevel(zone.CurrentOwnership);


                // With unchanged ownership the value is shown and marked as checked directly;
                // otherwise the coroutine does both after animating.
                if (zone.CurrentOwnership == zone.PreviousOwnership)
                {
                    SetOwnershipTexts(zone.CurrentOwnership + "%");
                    UIZoneMap_Fraction.UI_ZoneMap.SetCheckedOwnership(true, ZoneInfo);
                }
                else 
                {
                    StartCoroutine(Co_ZoneOwnershipAnimation(zone.CurrentOwnership, zone.PreviousOwnership));
                }
                // The cash bonus is only updated for unlocked zones.
                SetCashBonus(cashBonusAvailable, cashBonusPercentage);

            }
            // Runs for both locked and unlocked zones, after ZoneInfo has been set.
            SetupButtons();
        }

        public static int CalculateOwnershipLevel(int ownership)
        {
            // Examples: 80 or more gives 3, 50–79 gives 2, anything lower (including negatives)
            // gives 1. UI_ZoneIndicator also uses these thresholds.
            if (ownership >= 80)
            {
                return 3;
            }
            else if (ownership >= 50)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
    }
}
