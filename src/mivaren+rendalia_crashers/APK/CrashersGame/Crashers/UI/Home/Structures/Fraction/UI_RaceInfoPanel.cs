/*
 * Fills a zone-map race panel from a RaceData: opponent car name, sprite, description,
 * soft-currency reward, cost, difficulty label, impact force and a boss or miniboss portrait. It
 * also runs an expanded info window that opens and closes through drags or clicks on two drag
 * panels. Awake wires the panel events and a SetEquipPowerMsg subscription that recomputes the
 * difficulty label for the current car, and OnDestroy unwires them. Open and close requests are
 * ignored while the expanded animator is between states. Show records the resting position that
 * drags offset from and that opening and closing snap back to.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Foundation;
using UnityEngine.UI;
using System.Collections;
using Zenject;
using Happy.Localization;
using Happy.Messages;
using System.Collections.Generic;
using Happy.UI;
using UnityEngine.Profiling;

namespace Crashers
{
    public class UI_RaceInfoPanel : MonoBehaviour
    {
        [Inject] UserAccount UserAccount;
        [Inject] IHappyMessengerHub MessageHub;

        public Animator RaceInfoAnimator;

        public HappySpriteSelector EnemyCarSprite;

        public Happy.Localization.LocalizedText TxtEnemyCarName;
        public Happy.Localization.LocalizedText TxtEnemyDescription;

        public HappyText TxtRewardsCash;
        public HappyText TxtRaceCost;

        public Animator AnimatorBtnEasy;
        public Animator AnimatorBtnMiddle;
        public Animator AnimatorBtnHard;

        public Button BtnEasy;
        public Button BtnMiddle;
        public Button BtnHard;

        /// <summary>
        /// Appended to the opponent AssetId to form the car sprite id, so an AssetId of "Car01"
        /// selects "Car01_S".
        /// </summary>
        const string ASSET_ID_POSTFIX = "_S";

        [SerializeField]
        private GameObject BossControls;
        [SerializeField]
        private HappySpriteSelector BossImage;
        [SerializeField]
        private GameObject BossText;
        [SerializeField] 
        private GameObject MinibossText;
        /// <summary>
        /// Static, so it is shared by every panel instance and built lazily on the first boss race;
        /// it maps a BossId to 0 for miniboss art or 1 for district-boss art.
        /// </summary>
        static Dictionary<string, int> bossTypeCounts;
        
        [SerializeField]
        private GameObject[] RaceDifficultyControls;
        [SerializeField]
        private HappyText RaceOpponentIF;


        [Inject]
        ILocalizationService LocalisationService;

        public Animator DifficultyAnimator;
        public HappyToggleGroup DifficultySelector;

        [SerializeField]
        private UI_ExpandedMainRaceInfo ExpandedMainRaceInfoWindow;

        [SerializeField]
        private Animator ExpandedRaceInfoAnimator;
        [SerializeField]
        private RectTransform DragMovableObject;
        public HappyDragPanel OpenDragPanel;
        public HappyDragPanel CloseDragPanel;
        /// <summary>
        /// Resting anchoredPosition captured in Show; it stays the zero vector until Show runs.
        /// </summary>
        private Vector2 OriginalPosition = new Vector2();
        private MoveDirection DragDirection = MoveDirection.None;
        public Animator MainAnimator;
        public UIZoneMap_ZoneSelect_Fraction ZoneSelect_Fraction;

        /// <summary>
        /// Pointer position at drag begin, shared by the open and close gestures because both begin
        /// handlers overwrite it.
        /// </summary>
        private Vector2 StartPos;

        /// <summary>
        /// Reads the animator bool that Co_ShowRaceInfo sets to true.
        /// </summary>
        public bool RaceInfoVisible { get { return MainAnimator.GetBool("DistrictInfo"); } }

        /// <summary>
        /// Kept so ConnectEvents(false) can unsubscribe the same handler it subscribed.
        /// </summary>
        public HappyMessageSubscriptionToken EquippedUpdateSubscription { get; private set; }

        /// <summary>
        /// Does nothing while the window animates. Otherwise it enables the map input blocker,
        /// plays the sound, re-initializes the window and restarts "In" at time 0. It then snaps
        /// the dragged object back and registers this panel with the top bar.
        /// </summary>
        void OpenExpandedRaceInfo(TriggerableSound triggeableSound)
        {

            if (ExpandedRaceInfoIsMoving())
            {
                return;
            }
            ZoneSelect_Fraction.UI_ZoneMap_ZoneSelect.ZoneMap.InputBlocker.SetActive(true);
            triggeableSound.PlaySound();
            ExpandedMainRaceInfoWindow.Initialize();
            ExpandedRaceInfoAnimator.Play("In", 0, 0);
            DragMovableObject.anchoredPosition = OriginalPosition;

            UI_Topbar.current.SetRaceInfoPanelOpen(this);
        }

        public void OpenExpandedRaceInfo()
        {
            // Both public open and close overloads take the TriggerableSound from the open drag
            // panel's GameObject.
            OpenExpandedRaceInfo(OpenDragPanel.gameObject.GetComponent<TriggerableSound>());
        }

        public void CloseExpandedRaceInfo()
        {
            CloseExpandedRaceInfo(OpenDragPanel.gameObject.GetComponent<TriggerableSound>());
        }

        /// <summary>
        /// Uses the same moving guard as opening. It then plays the sound, starts the "Out"
        /// animation and the position reset, and clears the panel reference given to the top bar.
        /// </summary>
        public void CloseExpandedRaceInfo(TriggerableSound triggeableSound)
        {

            if (ExpandedRaceInfoIsMoving())
            {
                return;
            }
            triggeableSound.PlaySound();
            CloseExpandedRaceInfo_aux();

            UI_Topbar.current.SetRaceInfoPanelOpen(null);
        }

        /// <summary>
        /// Shared by CloseExpandedRaceInfo and Close. The coroutine runs on TaskManager.Instance,
        /// so it is not stopped if this component is disabled.
        /// </summary>
        void CloseExpandedRaceInfo_aux()
        {
            ExpandedRaceInfoAnimator.Play("Out", 0, 0);
            TaskManager.Instance.StartCoroutine(Co_SetOriginalPosition());
        }

        /// <summary>
        /// Waits one frame at a time until the animator reports Done, In or Init, then restores the
        /// dragged object and clears the map's selected race.
        /// </summary>
        private IEnumerator Co_SetOriginalPosition()
        {
            while (ExpandedRaceInfoIsMoving())
            {
                yield return 0;
            }

            DragMovableObject.anchoredPosition = OriginalPosition;

            //We clean the selected race so the district boss canvas gets hidden.
            if (ZoneSelect_Fraction.UI_ZoneMap_ZoneSelect.ZoneMap.SelectedRaceLocation != null)
            {
                ZoneSelect_Fraction.UI_ZoneMap_ZoneSelect.ZoneMap.SelectedRaceLocation = null;
            }
        }

        // Use this for initialization
        void Awake()
        {
            ConnectEvents(true);
        }

        /// <summary>
        /// Removes the handlers added in Awake and clears the top-bar reference set when the window
        /// opened.
        /// </summary>
        void OnDestroy()
        {
            ConnectEvents(false);
            UI_Topbar.current.SetRaceInfoPanelOpen(null);
        }


        /// <summary>
        /// Counts as moving when the layer-0 state is none of Done, In or Init. While "Out" plays
        /// this returns true and open or close requests are dropped.
        /// </summary>
        private bool ExpandedRaceInfoIsMoving()
        {
            return !ExpandedRaceInfoAnimator.GetCurrentAnimatorStateInfo(0).IsName("Done") && !ExpandedRaceInfoAnimator.GetCurrentAnimatorStateInfo(0).IsName("In") &&
                !ExpandedRaceInfoAnimator.GetCurrentAnimatorStateInfo(0).IsName("Init");
        }

        /// <summary>
        /// Open only when the state is exactly "In"; Close relies on this.
        /// </summary>
        private bool ExpandedRaceInfoIsOpen()
        {
            return ExpandedRaceInfoAnimator.GetCurrentAnimatorStateInfo(0).IsName("In");
        }

        #region OpenGestures

        void OpenStartGesture(PointerEventData eventData)
        {
            StartPos = eventData.position;
        }

        /// <summary>
        /// Only leftward drags move the object, because Mathf.Lerp clamps t to 0..1 and the offset
        /// is capped at 25 units. Example with a fixedDeltaTime of 0.02: a 200 px drag left gives
        /// distance -20 and t 0.4, so moveX is -10.
        /// </summary>
        void OpenUpdateGesture(PointerEventData eventData)
        {
            float distance = (eventData.position.x - StartPos.x) / 10;
            float moveX = Mathf.Lerp(0, -25, -distance * Time.fixedDeltaTime);

            // A rightward drag marks Right, and releasing then does not open the window.
            if (distance > 0)
            {
                DragDirection = MoveDirection.Right;
            }
            else if (distance - StartPos.x < 0)
            {
                DragDirection = MoveDirection.Left;
            }

            DragMovableObject.anchoredPosition = new Vector2(OriginalPosition.x + moveX, OriginalPosition.y);
        }

        /// <summary>
        /// Release opens the window only when the last recorded direction is Left.
        /// </summary>
        void OpenEndGesture(PointerEventData eventData)
        {
            if (DragDirection == MoveDirection.Left)
            {
                OpenExpandedRaceInfo();
            }
        }

        /// <summary>
        /// A click opens the window with no drag needed.
        /// </summary>
        void OpenPointerClick(PointerEventData eventData)
        {
            OpenExpandedRaceInfo();
        }

        #endregion

        #region CloseGestures

        void CloseStartGesture(PointerEventData eventData)
        {
            StartPos = eventData.position;
        }

        /// <summary>
        /// Mirrors the open gesture, but only rightward drags move the object, by up to 100 units.
        /// Example: a 200 px drag right gives distance 20 and t 0.4 at a fixedDeltaTime of 0.02, so
        /// moveX is 40.
        /// </summary>
        void CloseUpdateGesture(PointerEventData eventData)
        {
            float distance = (eventData.position.x - StartPos.x) / 10;
            float moveX = Mathf.Lerp(0, 100, distance * Time.fixedDeltaTime);

            if (distance > 0)
            {
                DragDirection = MoveDirection.Right;
            }
            else if (distance - StartPos.x < 0)
            {
                DragDirection = MoveDirection.Left;
            }

            DragMovableObject.anchoredPosition = new Vector2(OriginalPosition.x + moveX, OriginalPosition.y);
        }

        /// <summary>
        /// Release closes the window only when the last recorded direction is Right.
        /// </summary>
        void CloseEndGesture(PointerEventData eventData)
        {
            if (DragDirection == MoveDirection.Right)
            {
                CloseExpandedRaceInfo();
            }
        }

        void ClosePointerClick(PointerEventData eventData)
        {
            CloseExpandedRaceInfo();
        }

        #endregion

        /// <summary>
        /// Fills text and sprites, shows the difficulty label, writes the impact-force line and
        /// sets the animator race type. It then picks boss, miniboss or plain layout. The label
        /// step runs first because it also sets the colour of the impact-force text.
        /// </summary>
        public void SetRaceInfo(RaceData raceData,
                                int raceCost,
                                OpponentDifficulty opponentDifficulty,
                                LocationData.LocationType locationType)
        {
            string enemyName = GetEnemyName(raceData);
            string enemySpriteId = GetSpriteId(raceData);
            string enemyDescription = raceData.DescriptionId;
            string rewardsSoftCurrencyTxt = GetSoftCurrencyAmountText(raceData.Rewards);

            List<SingleMaterialInfo> listSpriteInfo = new List<SingleMaterialInfo>();
            foreach (var materialImgId in raceData.MaterialImgIds)
            {
                listSpriteInfo.Add(new SingleMaterialInfo { ImgId = materialImgId });
            }

            SetBasicRaceInfo(enemyName,
                             enemySpriteId,
                             enemyDescription,
                             rewardsSoftCurrencyTxt,
                             raceCost,
                             listSpriteInfo);

            UpdateDifficultyLabel((int)opponentDifficulty);
            // Joins the localized label, a colon and the rounded maximum impact force, so 152.6 is
            // shown as 153.
            RaceOpponentIF.text = LocalisationService.GetLocalizedText("UI_VERSUS_IMPACTFORCE_SHORT") + ":" + Mathf.RoundToInt(raceData.Opponent.ImpactForceMAX).ToString();
            
            // Difficulty locations give animator type 2 and every other location type gives 1.
            int animatorTypeIndex = GetAnimatorIndexForLocationType(locationType);
            RaceInfoAnimator.SetInteger("RaceType", animatorTypeIndex);

            //We check if this race is used in the distric menu to set dinamycally a boss. - This is boss logic
            var bossRace = raceData.Opponent.BossId;
            // The switch cases return early, so SetAsHenchman runs only for a null BossId, an id
            // missing from the dictionary, or an unmatched index.
            if (bossRace != null) // Check if its miniboss/boss
            {
                if (bossTypeCounts == null)
                    bossTypeCounts = new Dictionary<string, int>(2)
                    {
                        {"MiniBoss", 0},
                        {"DistrictBoss", 1 }
                    };

                if (bossTypeCounts.TryGetValue(bossRace, out int index))
                {
                    switch (index)
                    {
                        case 0:
                            // The portrait id is derived from the opponent's pilot id, not from
                            // its car asset.
                            SetAsMiniboss(MainCampaignRaceInfoEntry.GetCharacterImageIdFromPilotId(raceData.Opponent.PilotId));
                            return;
                        case 1:
                            SetAsBoss(MainCampaignRaceInfoEntry.GetCharacterImageIdFromPilotId(raceData.Opponent.PilotId));
                            return;
                    }
                }
            }

            //If it's not a boss, boss controls are deactivated.
            SetAsHenchman();
        }
       
        /// <summary>
        /// Hides the whole boss block, including its portrait and both titles.
        /// </summary>
        private void SetAsHenchman()
        {
            BossControls.SetActive(false);
        }

        /// <summary>
        /// Differs from SetAsMiniboss only in which title object is active.
        /// </summary>
        private void SetAsBoss(string pilotId)
        {
            BossControls.SetActive(true);
            MinibossText.SetActive(false);
            BossText.SetActive(true);
            BossImage.SetInstant(pilotId);
        }

        private void SetAsMiniboss(string pilotId)
        {
            BossControls.SetActive(true);
            MinibossText.SetActive(true);
            BossText.SetActive(false);
            BossImage.SetInstant(pilotId);
        }
   
        /// <summary>
        /// Activates only the entry whose index equals labelIndexToShow and copies that entry's
        /// HappyText colour to the impact-force text. An out-of-range index hides every entry and
        /// leaves the colour unchanged.
        /// </summary>
        private void UpdateDifficultyLabel(int labelIndexToShow)
        {
            
            for (int i = 0; i < RaceDifficultyControls.Length; i++)
            {
                if (labelIndexToShow == i)
                {
                    RaceDifficultyControls[i].SetActive(true);
                    
                    RaceOpponentIF.color = RaceDifficultyControls[i].GetComponent<HappyText>().color;
                }
                else
                {
                    RaceDifficultyControls[i].SetActive(false);
                }
            }
        }

        string GetSpriteId(RaceData raceData)
        {
            return raceData.Opponent.AssetId + ASSET_ID_POSTFIX;
        }

        int GetAnimatorIndexForLocationType(LocationData.LocationType locationType)
        {
            switch (locationType)
            {
                case LocationData.LocationType.Difficulty:
                    return 2;
                default:
                    return 1;
            }
        }


        /// <summary>
        /// The enum name is used as the selector state, and it is applied only when it differs from
        /// the active state.
        /// </summary>
        public void SetDifficulty(ZoneMap.GrindLocationDifficulty difficulty)
        {
            string state = difficulty.ToString();
            if (DifficultySelector.ActiveState != state)
            {
                DifficultySelector.SetState(state);
            }
        }

        /// <summary>
        /// True adds and false removes the same handlers, and a null panel is skipped both ways.
        /// Calls must pair, because C# events accept duplicate handlers, so two true calls would
        /// run each gesture handler twice.
        /// </summary>
        public void ConnectEvents(bool open)
        {
            if (open)
            {
                if (OpenDragPanel != null)
                {
                    OpenDragPanel.OnDragBegin += OpenStartGesture;
                    OpenDragPanel.OnDragEnd += OpenEndGesture;
                    OpenDragPanel.OnDragDelta += OpenUpdateGesture;

                    OpenDragPanel.OnPointerClicked += OpenPointerClick;
                }

                if (CloseDragPanel != null)
                {
                    CloseDragPanel.OnDragBegin += CloseStartGesture;
                    CloseDragPanel.OnDragEnd += CloseEndGesture;
                    CloseDragPanel.OnDragDelta += CloseUpdateGesture;

                    CloseDragPanel.OnPointerClicked += ClosePointerClick;
                }

                EquippedUpdateSubscription = MessageHub.Subscribe<SetEquipPowerMsg>(RefreshUI);
            }
            else
            {
                if (OpenDragPanel != null)
                {
                    OpenDragPanel.OnDragBegin -= OpenStartGesture;
                    OpenDragPanel.OnDragEnd -= OpenEndGesture;
                    OpenDragPanel.OnDragDelta -= OpenUpdateGesture;

                    OpenDragPanel.OnPointerClicked -= OpenPointerClick;
                }

                if (CloseDragPanel != null)
                {
                    CloseDragPanel.OnDragBegin -= CloseStartGesture;
                    CloseDragPanel.OnDragEnd -= CloseEndGesture;
                    CloseDragPanel.OnDragDelta -= CloseUpdateGesture;

                    CloseDragPanel.OnPointerClicked -= ClosePointerClick;
                }

                MessageHub.Unsubscribe<SetEquipPowerMsg>(EquippedUpdateSubscription);

            }
        }

        /// <summary>
        /// Runs after an equip-power change. It refreshes the current car, resets its stats,
        /// re-rates the selected opponent against that car and updates the label, then
        /// re-initializes the expanded window. Each missing piece logs an error and stops at that
        /// step. For example, a null SelectedRaceData leaves the stats already reset but the label
        /// unchanged.
        /// </summary>
        private void RefreshUI(SetEquipPowerMsg obj)
        {
            if (UserAccount == null)
            {
                Debug.LogError("RefreshUI - UserAccount is null?");
                return;
            }

            UserAccount.TriggerCurrentCarUpdate();

            if (UserAccount.CurrentCar == null)
            {
                Debug.LogError("RefreshUI - CurrentCar is null?");
                return;
            }

            CarStats _stats = UserAccount.CurrentCar.Stats;
            if (_stats == null)
            {
                Debug.LogError("RefreshUI - _stats is null?");
                return;
            }

            _stats.Reset();

            if (UserAccount.SelectedRaceData == null)
            {
                Debug.LogError("RefreshUI - SelectedRaceData is null?");
                return;
            }

            if (UserAccount.SelectedRaceData.Opponent == null)
            {
                Debug.LogError("RefreshUI - SelectedRaceData.Opponent is null?");
                return;
            }

            int labelIndex = (int)UserAccount.SelectedRaceData.Opponent.GetDifficulty(UserAccount.CurrentCar);
            UpdateDifficultyLabel(labelIndex);

            if (ExpandedMainRaceInfoWindow == null)
            {
                Debug.LogError("RefreshUI - ExpandedMainRaceInfoWindow is null?");
                return;
            }
            ExpandedMainRaceInfoWindow.Initialize();
        }

        /// <summary>
        /// The position is captured at call time, before the coroutine's end-of-frame wait
        /// finishes.
        /// </summary>
        public void Show()
        {
            TaskManager.Instance.StartCoroutine(Co_ShowRaceInfo());
            OriginalPosition = DragMovableObject.anchoredPosition;
        }

        /// <summary>
        /// Acts only when the window is fully in "In". It releases the map input blocker and plays
        /// "Out" without a sound.
        /// </summary>
        public void Close()
        {
            if (ExpandedRaceInfoIsOpen())
            {
                ZoneSelect_Fraction.UI_ZoneMap_ZoneSelect.ZoneMap.InputBlocker.SetActive(false);
                CloseExpandedRaceInfo_aux();
            }
        }

        public GameObject ExpandedDistrictInfoButton;

        /// <summary>
        /// Waits until the end of the frame before showing the district info. The expanded-info
        /// button is shown only when the current location id is "MainLocation".
        /// </summary>
        IEnumerator Co_ShowRaceInfo()
        {
            yield return new WaitForEndOfFrame();
            MainAnimator.SetBool("DistrictInfo", true);
            if (UserAccount.CurrentLocationId == "MainLocation")
            {
                ExpandedDistrictInfoButton.SetActive(true);
            }
            else
            {
                ExpandedDistrictInfoButton.SetActive(false);
            }
        }

        /// <summary>
        /// Name and description are passed as text ids for LocalizedText to resolve, while the
        /// reward and cost are written as plain numbers.
        /// </summary>
        void SetBasicRaceInfo(string enemyName, string enemySpriteId, string enemyDescription, string softCurrencyTxt, int raceCost, List<SingleMaterialInfo> possibleMaterialRewards)
        {
            TxtEnemyCarName.SetTextId(enemyName);
            TxtEnemyDescription.SetTextId(enemyDescription);

            TxtRewardsCash.text = softCurrencyTxt;
            TxtRaceCost.text = raceCost.ToString();
 
            EnemyCarSprite.SetInstant(enemySpriteId);
        }

        /// <summary>
        /// The car id is used as the localization text id for the name.
        /// </summary>
        string GetEnemyName(RaceData raceData)
        {
            return raceData.Opponent.CarId;
        }

        /// <summary>
        /// Adds up the Max of every Currency reward named SoftCurrency and returns that total.
        /// Entries of 50 and 30 give "80", and a list with no such entries gives "0".
        /// </summary>
        string GetSoftCurrencyAmountText(List<DropTableData> rewards)
        {
            int minCoins = 0, maxCoins = 0;

            var currencyRewards = rewards.FindAll(x => x.Type.Equals("Currency"));

            foreach (var reward in currencyRewards)
            {
                if (reward.Name.Equals("SoftCurrency"))
                {
                    minCoins += reward.Min;
                    maxCoins += reward.Max;
                }
            }

            return maxCoins.ToString();
        }

        string GetMaterialsAmountText(List<DropTableData> rewards)
        {
            int minMaterials = 0, maxMaterials = 0;

            var materialsRewards = rewards.FindAll(x => x.Type.Equals("Material"));

            foreach (var reward in materialsRewards)
            {
                minMaterials += reward.Min;
                maxMaterials += reward.Max;
            }

            return maxMaterials.ToString();
        }
    }
}
