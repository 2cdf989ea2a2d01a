/*
 * Shows one chosen upgrade slot of the player's current car and buys that slot's next upgrade with
 * credits. SelectedUpgrade and CurrentUpgrade are recomputed from UserAccount.CurrentCar on every
 * read, so they follow the slot last passed to ChangeSelectedUpgradeSlot, which raises both slot
 * events. BuyUpgrade only checks credits and publishes BuyUpgradeMsg. The server's answer comes
 * back through the two subscriptions made in Init and ended in OnDestroy: success raises
 * OnUpgradeSucceeded, and failure queues the missing credits popup. The tutorial methods mostly
 * raise events, and UnlockCarmaAfterTutorial also stores the unlock and switches to the Carma
 * slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Crashers.GameStates.Menu;
using Foundation;
using Happy.Feedback_;
using Happy.Messages;
using Zenject;

namespace Crashers
{
    /// <summary>
    /// The car upgrade screen (asset UI_Hideout_Upgrade): the slot chosen (power, armor, handling, Carma), its installed
    /// upgrade and the next one, the discount the player's materials give, and the purchase of the next upgrade with
    /// credits. UIHideout_Upgrade_Fraction is its view half; the upgrade and crafting tutorials drive it too.
    /// </summary>
    public class UI_Hideout_Upgrade : UIScreen
    {
        private const string LOG_TAG = "UI_Hideout_Upgrade";

        public delegate void CarUpgradeSlotChangedDelegate(CarUpgrade.SlotType newSlot);

        [Inject] private IHappyMessengerHub MessengerHub;
        [Inject] private UserAccount UserAccount;
        [Inject] private IBalanceDataProvider BalanceDataProvider;
        [Inject] private IUnlockSystem<UnlockId> UnlockSystem;
        [Inject] private IPopupSystem PopupSystem;
        [Inject] private PopupSystemUtils PopupUtils;

        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action<CarUpgrade.SlotType, CarUpgrade> OnSelectedSlotChanged = (newSlot, upgrade) => { };
        [FractionEvent(Category = "Crashers/UI_API")]
        public event CarUpgradeSlotChangedDelegate OnUpgradeSlotChanged = newSlot => { };
        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action OnUpgradeSucceeded = () => { };
        public event Action OnCarmaTutorialStarted = () => { };
        public event Action OnCarmaUnlocked = () => { };
        public event Action OnUpgradeTutorialFinished = () => { };

        /// <summary>
        /// Tokens from Init, handed back in OnDestroy to end exactly these two subscriptions.
        /// </summary>
        private HappyMessageSubscriptionToken BuyUpgradeSuccessToken;
        private HappyMessageSubscriptionToken BuyUpgradeFailureToken;

        /// <summary>
        /// Holds the enum's zero value until ChangeSelectedUpgradeSlot first sets it.
        /// </summary>
        public CarUpgrade.SlotType SelectedSlot { get; private set; }

        // The next upgrade of the chosen slot (null when the slot is fully upgraded).
        public CarUpgrade SelectedUpgrade
        {
            get
            {
                CarConfig car = GetSelectedCar();
                // IsUpgradeAvailable is checked before the dictionary indexer, so a fully upgraded
                // slot yields null instead of a lookup.
                return car.IsUpgradeAvailable(SelectedSlot) ? car.AvailableUpgrades[SelectedSlot] : null;
            }
        }

        // The upgrade installed in the chosen slot (null when none is).
        public CarUpgrade CurrentUpgrade
        {
            get
            {
                CarConfig car = GetSelectedCar();
                int installedLevel;
                // Three cases give null: no installed upgrades at all, no entry for this slot, or
                // a level of 0 or less. For example, level 2 in the chosen slot asks the balance
                // data for level 2 of this car and slot.
                if (car.InstalledUpgrades == null || !car.InstalledUpgrades.TryGetValue(SelectedSlot, out installedLevel) || installedLevel <= 0)
                {
                    return null;
                }
                return BalanceDataProvider.GetUpgrade(car.CarId, SelectedSlot, installedLevel);
            }
        }

        public bool IsCarmaUnlocked
        {
            get { return UnlockSystem.IsUnlocked(UnlockId.CarmaUnlocked); }
        }

        public bool IsUpgradeTutorialDone
        {
            get { return UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone); }
        }

        /// <summary>
        /// Runs after Zenject has filled the injected fields, so MessengerHub is set when
        /// subscribing.
        /// </summary>
        [PostInject]
        private void Init()
        {
            BuyUpgradeSuccessToken = MessengerHub.Subscribe<BuyUpgradeMsg.Success>(UpgradeBought);
            BuyUpgradeFailureToken = MessengerHub.Subscribe<BuyUpgradeMsg.Failure>(UpgradeFailed);
        }

        private void OnDestroy()
        {
            MessengerHub.Unsubscribe<BuyUpgradeMsg.Success>(BuyUpgradeSuccessToken);
            MessengerHub.Unsubscribe<BuyUpgradeMsg.Failure>(BuyUpgradeFailureToken);
        }

        [FractionFunction]
        public CarConfig GetSelectedCar()
        {
            return UserAccount.CurrentCar;
        }

        public Currency GetPlayerCurrency()
        {
            return UserAccount.Currency;
        }

        // The discount on the upgrade that the player's materials give.
        public MaterialDiscountInfo GetDiscountInfo(CarUpgrade upgrade)
        {
            // When the upgrade names no discount materials (null or empty array), an empty list is
            // used instead of a lookup, and the info is still built from the player's materials.
            List<SingleMaterialInfo> requiredMaterials = upgrade.DiscountMaterials == null || upgrade.DiscountMaterials.Length == 0
                ? new List<SingleMaterialInfo>()
                : BalanceDataProvider.GetMaterialInfoById(upgrade.DiscountMaterialIds);
            return new MaterialDiscountInfo(requiredMaterials, UserAccount.Materials, BalanceDataProvider.MaterialDiscountBalanceData);
        }

        // A slot button of the view (the slot's name).
        public void ChangeSelectedUpgradeSlot(string slotType)
        {
            // Enum.Parse matches the exact enum name, for example "Carma", and throws
            // ArgumentException for any other text.
            ChangeSelectedUpgradeSlot((CarUpgrade.SlotType)Enum.Parse(typeof(CarUpgrade.SlotType), slotType));
        }

        [FractionFunction]
        public void ChangeSelectedUpgradeSlot(CarUpgrade.SlotType slotType)
        {
            // The slot is stored before the events, so SelectedUpgrade on the next lines already
            // reads the new slot.
            SelectedSlot = slotType;
            OnUpgradeSlotChanged(slotType);
            OnSelectedSlotChanged(slotType, SelectedUpgrade);
        }

        // The purchase button of the view: the next upgrade of the slot, with credits.
        public void BuyUpgrade()
        {
            CarUpgrade upgrade = SelectedUpgrade;
            if (upgrade == null)
            {
                // A fully upgraded slot has nothing to buy, so no popup is shown and no message is
                // sent.
                return;
            }

            // Only soft currency is compared, and an equal amount is enough. For example, 900
            // credits against a cost of 1000 shows the popup and sends nothing.
            if (UserAccount.Currency.SoftCurrency < upgrade.Cost.SoftCurrency)
            {
                ShowMissingCreditsPopup();
                return;
            }

            // Nothing is deducted here; the outcome arrives later in UpgradeBought or
            // UpgradeFailed.
            MessengerHub.Publish(new BuyUpgradeMsg(this, upgrade, CurrencyId.SoftCurrency));
        }

        [FractionFunction]
        public void StartCarmaTutorial()
        {
            OnCarmaTutorialStarted();
        }

        [FractionFunction]
        public void UnlockCarmaAfterTutorial()
        {
            // The unlock is stored first, then the event is raised, then the Carma slot is
            // selected, so both slot events fire for Carma.
            UserAccount.SetPersistentUnlock(UnlockId.CarmaUnlocked, UnlockState.UnlockedNew);
            OnCarmaUnlocked();
            ChangeSelectedUpgradeSlot(CarUpgrade.SlotType.Carma);
        }

        [FractionFunction]
        public void EndUpgradeTutorial()
        {
            OnUpgradeTutorialFinished();
        }

        private void UpgradeBought(BuyUpgradeMsg.Success msg)
        {
            // Logs the slot selected at the time of the answer, not the slot named in the message.
            Feedback.Log(LOG_TAG, "Upgrade of the {0} slot bought", SelectedSlot);
            OnUpgradeSucceeded();
        }

        // The server refused: the popup once the purchase's loading popup is gone.
        private void UpgradeFailed(BuyUpgradeMsg.Failure msg)
        {
            Feedback.Log(LOG_TAG, "Buying the upgrade of the {0} slot failed", SelectedSlot);
            // Runs only after the purchase's loading popup has closed, so the two popups do not
            // overlap.
            PopupUtils.SetLoadingPopupClosedAction(ShowMissingCreditsPopup);
        }

        private void ShowMissingCreditsPopup()
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            info.TitleId = "UI_MissingCredits_Title";
            info.MessageId = "UI_MissingCredits_Msg";

            // The first button closes the popup and jumps to the shop's gold category; the second
            // button only closes it.
            PopupSystem.ShowPopup(info, MenuStateId.Hideout, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    UserAccount.ShopCategoryToJumpTo = ShopCategories.Gold;
                    MessengerHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true));
                });
                myPopup.Buttons[1].onClick.AddListener(myPopup.Close);
            });
        }
    }
}
