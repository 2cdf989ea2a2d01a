using System;
using System.Collections;
using System.Collections.Generic;
using Crashers.GameStates.Menu;
using Foundation;
using Happy.Messages;
using Zenject;

namespace Crashers
{
    /// <summary>
    /// The car upgrade screen (asset UI_Hideout_Upgrade, loaded by the hideout's upgrade state): the current car's upgrade
    /// slots (Power, Armor, Handling, Carma), the slot selected with its installed upgrade and its next one, the next one
    /// bought through the server, and the tutorials' hooks. UIHideout_Upgrade_Fraction is its view half.
    /// </summary>
    public class UI_Hideout_Upgrade : UIScreen
    {
        private const string LOG_TAG = "UI_Hideout_Upgrade";

        public delegate void CarUpgradeSlotChangedDelegate(CarUpgrade.SlotType newSlot);

        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action<CarUpgrade.SlotType, CarUpgrade> OnSelectedSlotChanged = (newSlot, upgrade) => { };
        [FractionEvent(Category = "Crashers/UI_API")]
        public event CarUpgradeSlotChangedDelegate OnUpgradeSlotChanged = newSlot => { };
        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action OnUpgradeSucceeded = () => { };
        public event Action OnCarmaTutorialStarted = () => { };
        public event Action OnCarmaUnlocked = () => { };
        public event Action OnUpgradeTutorialFinished = () => { };

        [Inject] private IHappyMessengerHub MessengerHub;
        [Inject] private UserAccount UserAccount;
        [Inject] private IBalanceDataProvider BalanceDataProvider;
        [Inject] private IUnlockSystem<UnlockId> UnlockSystem;
        [Inject] private IPopupSystem PopupSystem;
        [Inject] private PopupSystemUtils PopupUtils;

        private HappyMessageSubscriptionToken BuyUpgradeSuccessToken;
        private HappyMessageSubscriptionToken BuyUpgradeFailureToken;

        public CarUpgrade.SlotType SelectedSlot { get; private set; }

        // The next upgrade of the selected slot (null when the slot has all its levels).
        public CarUpgrade SelectedUpgrade
        {
            get
            {
                CarConfig car = GetSelectedCar();
                return car.IsUpgradeAvailable(SelectedSlot) ? car.AvailableUpgrades[SelectedSlot] : null;
            }
        }

        // The upgrade installed in the selected slot (null when none is).
        public CarUpgrade CurrentUpgrade
        {
            get
            {
                CarConfig car = GetSelectedCar();
                int level;
                if (!car.InstalledUpgrades.TryGetValue(SelectedSlot, out level) || level == 0)
                    return null;
                return BalanceDataProvider.GetUpgradesForSlot(car.CarId, SelectedSlot).Find(upgrade => upgrade.Level == level);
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

        [FractionFunction]
        public CarConfig GetSelectedCar()
        {
            return UserAccount.CurrentCar;
        }

        public Currency GetPlayerCurrency()
        {
            return UserAccount.Currency;
        }

        // The discount the player's materials give on the upgrade.
        public MaterialDiscountInfo GetDiscountInfo(CarUpgrade upgrade)
        {
            List<SingleMaterialInfo> requiredMaterials = new List<SingleMaterialInfo>();
            foreach (string materialId in upgrade.DiscountMaterialIds)
            {
                requiredMaterials.Add(BalanceDataProvider.MaterialFrontendData.Materials[materialId]);
            }
            return new MaterialDiscountInfo(requiredMaterials, UserAccount.Materials, BalanceDataProvider.MaterialDiscountBalanceData);
        }

        public void ChangeSelectedUpgradeSlot(string slotType)
        {
            ChangeSelectedUpgradeSlot((CarUpgrade.SlotType)Enum.Parse(typeof(CarUpgrade.SlotType), slotType));
        }

        [FractionFunction]
        public void ChangeSelectedUpgradeSlot(CarUpgrade.SlotType slotType)
        {
            SelectedSlot = slotType;
            OnSelectedSlotChanged(SelectedSlot, SelectedUpgrade);
            OnUpgradeSlotChanged(SelectedSlot);
        }

        // The purchase button: the selected slot's next upgrade, for cash.
        public void UpgradeCarCredits()
        {
            CarUpgrade upgrade = SelectedUpgrade;
            if (upgrade != null)
            {
                MessengerHub.Publish(new BuyUpgradeMsg(this, upgrade, CurrencyId.SoftCurrency));
            }
        }

        [FractionFunction]
        public void StartCarmaTutorial()
        {
            OnCarmaTutorialStarted();
        }

        [FractionFunction]
        public void UnlockCarmaAfterTutorial()
        {
            UserAccount.SetPersistentUnlock(UnlockId.CarmaUnlocked, UnlockState.UnlockedNew);
            OnCarmaUnlocked();
        }

        [FractionFunction]
        public void EndUpgradeTutorial()
        {
            OnUpgradeTutorialFinished();
        }

        public override void Show()
        {
            BuyUpgradeSuccessToken = MessengerHub.Subscribe<BuyUpgradeMsg.Success>(msg => OnUpgradeSucceeded());
            BuyUpgradeFailureToken = MessengerHub.Subscribe<BuyUpgradeMsg.Failure>(BuyUpgradeFailed);
            base.Show();
        }

        public override Task Hide()
        {
            MessengerHub.Unsubscribe<BuyUpgradeMsg.Success>(BuyUpgradeSuccessToken);
            MessengerHub.Unsubscribe<BuyUpgradeMsg.Failure>(BuyUpgradeFailureToken);
            return base.Hide();
        }

        // The server refused the upgrade for want of cash: once the loading popup is gone (a frame later, when its
        // state has left the stack), the player is told and offered the shop.
        private void BuyUpgradeFailed(BuyUpgradeMsg.Failure msg)
        {
            Happy.Feedback_.Feedback.Log(LOG_TAG, "The upgrade was refused");
            PopupUtils.SetLoadingPopupClosedAction(() => TaskManager.StartRoutine(Co_ShowMissingFundPopup(), string.Empty));
        }

        private IEnumerator Co_ShowMissingFundPopup()
        {
            yield return null;
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            info.TitleId = "UI_MissingCredits_Title";
            info.MessageId = "UI_MissingCredits_Msg";
            PopupSystem.ShowPopup<HideoutStateId>(info, HideoutStateId.Upgrade, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    MessengerHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop));
                });
                myPopup.Buttons[1].onClick.AddListener(() => myPopup.Close());
            });
        }
    }
}
