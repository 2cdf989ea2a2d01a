/*
 * Runs the power-up bank popup. It lays the player's available power-ups out in a grid with one
 * column per category and one row per level. A separate slot per category mirrors the one equipped
 * power-up, and taps toggle which power-up is equipped. Init wires the two close buttons.
 * SetupPUps then fills both containers and subscribes ToggleElement to each element's OnTap.
 * ToggleElement updates the grid cell and the category slot, writes the choice to UserAccount at
 * once and refreshes the impact-force readout. The anyModification flag, set by the toggle and
 * read by the button handlers, decides whether closing publishes a SetEquipPowerMsg with the
 * equipped set.
 */
using Happy.Localization;
using Happy.UI;
using System.Collections.Generic;
using System.Linq;
using Happy.CommandActionSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UIPopupPUPBank : UIPopupBase
    {
        /// <summary>
        /// Number of grid columns, one per category. Grid index = row * howManyPerRow + (category -
        /// 1), so categories are expected to run from 1 to 3.
        /// </summary>
        private const int howManyPerRow = 3;

        [Inject]
        private IAssetProvider AssetProvider;
        [Inject]
        private ILocaTagStorage LocaStorage;
        [Inject]
        private ILocalizationService LocalizationService;
        [Inject]
        private UserAccount UserAccount;
        [Inject]
        public IUnlockSystem<UnlockId> UnlockSystem;
        [Inject]
        private IAudioController AudioController;

        /// <summary>
        /// Every grid element that received an OnTap subscription in SetupPUps, in the order the
        /// grid was filled.
        /// </summary>
        private List<UI_PUP_Bank_Element> bankElement = new List<UI_PUP_Bank_Element>();
        /// <summary>
        /// Maps a power-up Id to its row in the grid. It is recorded in SetupPUps so ToggleElement
        /// can recompute the grid index from the item alone.
        /// </summary>
        private Dictionary<string, int> powerupLevelMapper = new Dictionary<string, int>();

        public List<HappyButton> Buttons;
        public HappyButton XButton;

        [SerializeField]
        private Transform EquippableContent;
        [SerializeField]
        private Transform EquippedContent;

        //difficulty
        [SerializeField]
        private Text IFText;
        /// <summary>
        /// Set through SetActualOpponent. While it is null, UpdateIFText changes only the number
        /// and not the colour.
        /// </summary>
        private OpponentData ActualOpponent;
        /// <summary>
        /// Indexed by the difficulty cast to int, so it needs an entry for every difficulty
        /// GetDifficulty can return.
        /// </summary>
        public Color[] DifficultyColors;
        
        public HappyButton[] HighlightArrows;

        [FractionEvent]
        public static event System.Action OnPowerupSelected = () => { };

        /// <summary>
        /// Set by any accepted toggle. The close buttons publish the equipped set only when it is
        /// true.
        /// </summary>
        private bool anyModification = false;

        public override void Init(PopupInfo popupInfo)
        {
            // The button listeners are added before the grid is filled, and SetupPUps activates
            // the popup's GameObject as its last step.
            base.Init(popupInfo);
            
            SetupButtons(popupInfo.PopupButtonTextIds);
            
            SetupPUps();
        }

        private void UpdateIFText()
        {
            // Shows the current car's maximum static impact force, rounded to an integer after
            // Reset on its stats. It is tinted by how hard ActualOpponent rates against that car
            // config. ToggleElement calls this after every accepted tap so the number follows the
            // new equipment.
            var carConfig = UserAccount.GetCarConfig(UserAccount.CurrentCarId);
            var stats = carConfig.Stats;
            stats.Reset();
            IFText.text = Mathf.RoundToInt( stats.ImpactForceMaxStatic ).ToString();

            if (ActualOpponent != null)
            {
                var difficulty = ActualOpponent.GetDifficulty(carConfig);
                IFText.color = DifficultyColors[(int)difficulty];
            }
        }

        void SetupButtons(List<string> popupButtonTextIds)
        {
            // Both buttons publish the equipped power-ups if anything changed, then close. Close
            // removes these listeners, so listeners do not pile up across openings that end in
            // Close.
            Buttons[0].onClick.AddListener(() =>
            {
                //save changes
                if (anyModification)
                {
                    // UserAccount already holds the new choices written by ToggleElement; this
                    // message sends the final set onward.
                    MessengerHub.Publish(new SetEquipPowerMsg(this, UserAccount.EquippedPowerups));
                }

                Close();
            }
            );
            Buttons[1].onClick.AddListener(
                () =>
                {
                    if (anyModification)
                    {
                        MessengerHub.Publish(new SetEquipPowerMsg(this, UserAccount.EquippedPowerups));
                    }

                    Close();
                }
            );
        }

        public override void Close()
        {
            // Clears every listener added in SetupButtons before the base popup closes.
            Buttons.ForEach(button => button.onClick.RemoveAllListeners());
            base.Close();
        }

        protected virtual void SetupPUps()
        {
            // AvailablePowerUps fill the grid. ActivePowerUps tell which power-ups are owned.
            // EquippedPowerups, keyed "C" + category with an Id as value, tell which one is
            // equipped per category. levelCounter counts how many power-ups of each category have
            // been placed so far, which gives each one its row.
            List<IPowerItemInfo> availablePowerups = UserAccount.AvailablePowerUps.Cast<IPowerItemInfo>().ToList();
            List<IPowerItemInfo> equippedPowerups = UserAccount.ActivePowerUps.Cast<IPowerItemInfo>().ToList();
            Dictionary<string, string> activeEquippedPowerups = UserAccount.EquippedPowerups;
            Dictionary<int, int> levelCounter = new Dictionary<int, int>();

            // Initialize all equipped only..
            foreach (Transform child in EquippedContent)
            {
                var element = child.GetComponent<UI_PUP_Bank_Element>();
                element.InitEquipped();
            }


            for (int i = 0; i < availablePowerups.Count; i++)
            {
                // Stops reading power-ups once the loop position reaches the number of grid cells;
                // the remaining power-ups are not shown.
                if (i >= EquippableContent.childCount)
                {
                    Debug.LogError("Too many powerups Types in the PUP Bank");
                    break;
                }


                var _element = availablePowerups[i];

                if (!levelCounter.ContainsKey(_element.Category))
                {
                    levelCounter[_element.Category] = 0;
                }

                // Example: the second power-up of category 2 has counter 1, so index = 1 * 3 + (2
                // - 1) = 4, the middle cell of the second row. Order within a column follows the
                // order of AvailablePowerUps.
                int index = levelCounter[_element.Category] * howManyPerRow + (_element.Category - 1);
                powerupLevelMapper[_element.Id] = levelCounter[_element.Category];
                UI_PUP_Bank_Element.UI_PUP_STATE element_state;

                //is this upgradable instance equipped
                if (activeEquippedPowerups.ContainsKey("C" + _element.Category) && _element.Id.Equals(activeEquippedPowerups["C" + _element.Category]))
                {
                    element_state = UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED;
                }
                else
                {
                    var orgEquipped = equippedPowerups.Find(x => x.Id == _element.Id);
                    if (orgEquipped != null)
                    {
                        _element = orgEquipped;
                        element_state = UI_PUP_Bank_Element.UI_PUP_STATE.OWNED;
                    }
                    else
                    {
                        element_state = UI_PUP_Bank_Element.UI_PUP_STATE.NOT_OWNED;
                    }
                }


                // The grid cell and the category slot can show different states. A single-charge
                // equipped power-up shows NOT_OWNED in the grid but EQUIPPED in its slot, and
                // ToggleElement's isFirstEquip check recognises this pair.
                var displayState = element_state;
                if (_element.Charges <= 1 && displayState == UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED) {
                    // when charges = 1, we cannot re-equip it.
                    displayState = UI_PUP_Bank_Element.UI_PUP_STATE.NOT_OWNED;
                }

                UI_PUP_Bank_Element element = EquippableContent.GetChild(index).GetComponent<UI_PUP_Bank_Element>();
                element.Init(_element, displayState, false);
                element.OnTap += ToggleElement;

                bankElement.Add(element);


                // Owned and equipped power-ups are written into their category's slot. The handler
                // is removed before being added, so a slot reused by several power-ups of one
                // category keeps a single subscription.
                if (element_state != UI_PUP_Bank_Element.UI_PUP_STATE.NOT_OWNED)
                {
                    var equippedElement = EquippedContent.GetChild(_element.Category - 1).GetComponent<UI_PUP_Bank_Element>();
                    equippedElement.Init(_element, element_state, true);
                    equippedElement.OnTap -= ToggleElement;
                    equippedElement.OnTap += ToggleElement;
                }


                // Moves this category to the next row for its next power-up.
                levelCounter[_element.Category]++;
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Handles a tap on either a grid cell or a category slot. equippedElementIndex is both the
        /// slot index and the grid column. availableElementIndex is the item's cell; for example,
        /// category 3 in row 2 gives 2 * 3 + 2 = 8.
        /// </summary>
        protected virtual void ToggleElement(IPowerItemInfo itemInfo, UI_PUP_Bank_Element element)
        {
            int equippedElementIndex = itemInfo.Category - 1;
            int availableElementIndex = powerupLevelMapper[itemInfo.Id] * howManyPerRow + equippedElementIndex;
            bool isFirstEquip = false;

            // check if element is already equipped because of default setup..
            if (!element.IsElementEquipped && element.State == UI_PUP_Bank_Element.UI_PUP_STATE.NOT_OWNED)
            {
                var equippedChild = EquippedContent.GetChild(equippedElementIndex).GetComponent<UI_PUP_Bank_Element>();
                if (equippedChild.State == UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED && equippedChild.ItemInfo.Id == itemInfo.Id)
                {
                    isFirstEquip = true;
                }
            }

            // Ignored taps: a grid cell that really is not owned, and a category slot showing an
            // owned item that is not equipped.
            if (!isFirstEquip && element.State == UI_PUP_Bank_Element.UI_PUP_STATE.NOT_OWNED)
            {
                return;
            }
            else if (!isFirstEquip && element.IsElementEquipped && element.State == UI_PUP_Bank_Element.UI_PUP_STATE.OWNED)
            {
                return;
            }

            UI_PUP_Bank_Element.UI_PUP_STATE wishState;
            // Taps toggle. An EQUIPPED element, or a first-equip cell, goes to OWNED, and an OWNED
            // grid cell goes to EQUIPPED.
            if (element.State != UI_PUP_Bank_Element.UI_PUP_STATE.OWNED)
            {
                wishState = UI_PUP_Bank_Element.UI_PUP_STATE.OWNED;
            }
            else
            {
                wishState = UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED;
            }

            // Unequipping plays the cancel sound and equipping plays the buy sound.
            switch (wishState) {
                case UI_PUP_Bank_Element.UI_PUP_STATE.NOT_OWNED:
                    AudioController.Play(AudioItems.UI_DW_Cancel);
                    break;
                case UI_PUP_Bank_Element.UI_PUP_STATE.OWNED:
                    AudioController.Play(AudioItems.UI_DW_Cancel);
                    break;
                case UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED:
                    AudioController.Play(AudioItems.UI_DW_Buy_PU);
                    break;
            }

            OnPowerupSelected();
            anyModification = true;

            //Is the new state equipped, then unequip all other elements..
            if (wishState == UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED)
            {
                // Walks one grid column by stepping a whole row at a time. For category 2 that is
                // indices 1, 4, 7 and so on, skipping the tapped cell, so only one cell per column
                // stays equipped.
                for (int i = equippedElementIndex; i < EquippableContent.childCount; i += howManyPerRow)
                {
                    if (i != availableElementIndex)
                    {
                        var child = EquippableContent.GetChild(i).GetComponent<UI_PUP_Bank_Element>();
                        child.Unequip();
                    }
                }
            }
            
            var newState = wishState;
            //if this is a single use that has been equipped, then unequip it
            if (itemInfo.Charges <= 1 && newState == UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED) {
                newState = UI_PUP_Bank_Element.UI_PUP_STATE.NOT_OWNED;
            }

            //update available element UI
            UI_PUP_Bank_Element availableElement = EquippableContent.GetChild(availableElementIndex).GetComponent<UI_PUP_Bank_Element>();
            availableElement.SetUI(itemInfo, newState, false);

            //update equipped element UI
            UI_PUP_Bank_Element equippedElement = EquippedContent.GetChild(equippedElementIndex).GetComponent<UI_PUP_Bank_Element>();
            equippedElement.SetUI(itemInfo, wishState, true);

            //save savedata in useraccount
            if (wishState == UI_PUP_Bank_Element.UI_PUP_STATE.EQUIPPED)
            {
                // The cast requires the item to be a PowerUpInfo; any other IPowerItemInfo throws
                // InvalidCastException here.
                var powerupClone = (PowerUpInfo)itemInfo;
                UserAccount.EquipPowerUp(powerupClone);
            }
            else
            {
                // Unequipping clears the whole category rather than a specific Id.
                UserAccount.UnequipPowerUp(itemInfo.Category);
            }

            // The first accepted toggle marks the bank intro as done, and also as started if that
            // step was still locked.
            if (UnlockSystem.IsLocked(UnlockId.PowerupBankIntroDone))
            {
                UserAccount.SetPersistentUnlock(UnlockId.PowerupBankIntroDone, UnlockState.UnlockedNew);

                if (UnlockSystem.IsLocked(UnlockId.PowerupBankIntroStarted))
                {
                    UserAccount.SetPersistentUnlock(UnlockId.PowerupBankIntroStarted, UnlockState.UnlockedNew);
                }
            }
            UpdateIFText();
        }

        internal void SetActualOpponent(OpponentData opponentData)
        {
            // Stores the opponent used for the difficulty colour and refreshes the readout
            // straight away.
            ActualOpponent = opponentData;
            UpdateIFText();
        }
    }
}
