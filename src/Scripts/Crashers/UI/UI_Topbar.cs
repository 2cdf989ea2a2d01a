using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;
using Crashers.GameStates;
using Crashers.GameStates.Menu;

namespace Crashers
{
	/// <summary>
	/// The top bar of the menus (asset UI_Topbar, loaded by the menu state): the player's currencies, car, health and
	/// level from the account, the back and options buttons, the developer menu. UITopbar_Fraction is its view half.
	/// </summary>
	public class UI_Topbar : UIScreen
	{
		private const string LOG_TAG = "UI_Topbar";

		// The top bar on screen (null while none is loaded).
		public static UI_Topbar current;

		public event Action<UserAccount> OnAccountChanged = userAccount => { };
		public event Action<bool> OnShowBackButtonChanged = showBackButton => { };
		public event Action<Currency, Currency, bool> OnPlayerCurrencyChange = (startCurrency, currencyChange, triggerChangeMsg) => { };
		public event Action<HideShopSpecialOfferMsg> OnHideSpecialOfferReceived = msg => { };

		[Inject] private IHappyMessengerHub MessageHub;
		[Inject] private UserAccount UserAccount;
		[Inject] private IUnlockSystem<UnlockId> UnlockSystem;
		[Inject] private IPopupSystem PopupSystem;
		[Inject] private IGameStateMachine<GameStateId> GSM;
		[Inject] private IGameStateMachine<MenuStateId> MenuGSM;

		public HappyButton BackButton;
		public HappyButton HealthButton;
		// Buttons that a story or the shop locks while they are shown.
		public List<HappyButton> LockableButtons = new List<HappyButton>();
		public UI_HighlightStar BackButtonHighlight;

		// The zone map's race info panel while its expanded race info is open: the back button closes that first.
		private UI_RaceInfoPanel OpenRaceInfoPanel;

		private bool showBackButton;
		private readonly List<HappyMessageSubscriptionToken> tokens = new List<HappyMessageSubscriptionToken>();

		#region Account values
		public int SoftCurrency { get { return UserAccount.Currency.SoftCurrency; } }
		public int HardCurrency { get { return UserAccount.Currency.HardCurrency; } }
		public int UserAccountCredits { get { return UserAccount.Currency.SoftCurrency; } }
		public int UserAccountGold { get { return UserAccount.Currency.HardCurrency; } }
		public string PlayerCarImgId { get { return UserAccount.CurrentCar != null ? UserAccount.CurrentCar.AssetId : string.Empty; } }
		public float PlayerUpdatedHealth { get { return UserAccount.PlayerHealth != null ? UserAccount.PlayerHealth.UpdatedCurrentHealth : 0f; } }
		public float PlayerFullHealth { get { return UserAccount.PlayerHealth != null ? UserAccount.PlayerHealth.FullHealth : 0f; } }
		public float PlayerOverdrivelHealth { get { return UserAccount.PlayerHealth != null ? UserAccount.PlayerHealth.OverdriveHealth : 0f; } }
		public float XpToNextLevel { get { return UserAccount.ExperienceData != null ? UserAccount.ExperienceData.ExperienceToNextLevel : 1f; } }
		public float CurrentXP { get { return UserAccount.ExperienceData != null ? UserAccount.ExperienceData.Experience : 0f; } }
		public int PlayerLevel { get { return UserAccount.ExperienceData != null ? UserAccount.ExperienceData.Level : 1; } }
		#endregion

		public bool ShowBackButton
		{
			get { return showBackButton; }
			private set
			{
				if (showBackButton == value)
					return;
				showBackButton = value;
				OnShowBackButtonChanged(value);
			}
		}

		public IUnlockSystem<UnlockId> GetUnlockSystem()
		{
			return UnlockSystem;
		}

		#region Unity Events
		void Awake()
		{
			current = this;
		}

		[PostInject]
		private void Init()
		{
			tokens.Add(MessageHub.Subscribe<UserAccountChangedMsg>(msg => OnAccountChanged(msg.UserAccount)));
			tokens.Add(MessageHub.Subscribe<PlayerCurrencyChangedMsg>(msg => OnPlayerCurrencyChange(msg.OldCurrency, msg.CurrencyChange, false)));
			tokens.Add(MessageHub.Subscribe<HideShopSpecialOfferMsg>(msg => OnHideSpecialOfferReceived(msg)));
			// The hideout's home has no way back; every other menu screen has.
			tokens.Add(MessageHub.Subscribe<HideoutStateEnteredMessage>(msg => ShowBackButton = false));
			tokens.Add(MessageHub.Subscribe<GarageStateEnteredMessage>(msg => ShowBackButton = true));
			tokens.Add(MessageHub.Subscribe<CarDealerStateEnteredMessage>(msg => ShowBackButton = true));
			tokens.Add(MessageHub.Subscribe<UpgradeStateEnteredMessage>(msg => ShowBackButton = true));
			tokens.Add(MessageHub.Subscribe<DarkWebStateEnteredMessage>(msg => ShowBackButton = true));
			tokens.Add(MessageHub.Subscribe<ShopStateEnteredMessage>(msg => ShowBackButton = true));
			tokens.Add(MessageHub.Subscribe<ArenaStateEnteredMessage>(msg => ShowBackButton = true));
			// The hideout takes the top bar away while it leaves for the zone map; the zone map gives it back.
			tokens.Add(MessageHub.Subscribe<ZoneMapOverviewEnteredMessage>(msg => { ShowBackButton = true; EnableTopBar(); }));
			// The car health popup closed for the player to buy gold: the shop's gold.
			tokens.Add(MessageHub.Subscribe<HealthPopupClosedMessage>(msg => GoToShop()));
		}

		void OnDestroy()
		{
			if (current == this)
				current = null;
			if (MessageHub != null)
				foreach (HappyMessageSubscriptionToken token in tokens)
					MessageHub.Unsubscribe(token);
			tokens.Clear();
		}
		#endregion

		#region Buttons
		public void GoBack()
		{
			if (OpenRaceInfoPanel != null)
			{
				OpenRaceInfoPanel.CloseExpandedRaceInfo();
				return;
			}
			MessageHub.Publish(new GotoLastGSMState(this));
		}

		public void SetRaceInfoPanelOpen(UI_RaceInfoPanel raceInfoPanel)
		{
			OpenRaceInfoPanel = raceInfoPanel;
		}

		public void ShowOptionsMenu()
		{
			PopupSystem.ShowPopup("Options", GameStateId.Menu);
		}

		// The cash and gold buttons lead to the shop's gold; in the shop they turn to its gold page.
		public void GoToShop()
		{
			UserAccount.ShopCategoryToJumpTo = ShopCategories.Gold;
			ShowShop();
		}

		// The power-up shop's button: the shop's power-ups.
		public void GoToPowerupShop()
		{
			UserAccount.ShopCategoryToJumpTo = ShopCategories.Powerups;
			ShowShop();
		}

		private void ShowShop()
		{
			if (MenuGSM.CurrentStateId == MenuStateId.Shop)
				MessageHub.Publish(new ShopTopCurrencyIconPressedMessage(this));
			else
				MessageHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true));
		}

		// The health's "+": the car health popup (repairs, overcharge).
		public void ShowCarHealthPopup()
		{
			PopupSystem.ShowPopup("CarHealthPopup", GameStateId.Menu);
		}

		public void ShowDevUI()
		{
			GSM.PushState(GameStateId.DevUIPopup);
		}

		public void SetHealthButtonEnabled(bool enabled)
		{
			if (HealthButton != null)
				HealthButton.interactable = enabled;
		}

		public void SetBackButtonEnabled(bool enabled)
		{
			if (BackButton != null)
				BackButton.interactable = enabled;
		}

		// The callers give the buttons' usability: a story line locks them (false), hiding the story or the shop's
		// EnableUIButtons gives them back (true).
		public void LockLockableButtons(bool usable)
		{
			foreach (HappyButton button in LockableButtons)
				button.interactable = usable && (button != HealthButton || UnlockSystem.IsUnlocked(UnlockId.CarHealthIntroDone));
		}

		// Tutorials take the top bar away from the player, and give it back.
		public void DisableTopBar()
		{
			LockInput();
		}

		public void EnableTopBar()
		{
			AllowInput();
		}
		#endregion

		// Power-ups or sponsors were added to the account: the top bar shows the account anew.
		public void AddPups(int amount)
		{
			OnAccountChanged(UserAccount);
		}

		public void AddSponsors(int amount)
		{
			OnAccountChanged(UserAccount);
		}

		public void TriggerChangeMsg()
		{
			UserAccount.TriggerChangeMessage();
		}
	}
}
