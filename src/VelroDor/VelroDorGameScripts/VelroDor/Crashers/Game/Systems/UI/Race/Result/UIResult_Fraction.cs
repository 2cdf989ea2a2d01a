/*
 * Drives the post-race result screen. After injection, Init picks the win or lose music, sets
 * which buttons can be pressed, fills in names and impact forces, and either offers two power-ups
 * or hides that row. When UI_Result raises its show event, ShowResult starts Co_Start, which
 * counts up the cash rewards and shows the top bar currency change once. It then runs the boss
 * reward, share and offer popups and may play a story overlay suggesting a car purchase. Skip
 * stops that routine and fills in the final values, and the shared flags keep the one-time steps
 * from repeating. Buying a power-up goes through a purchase popup, a confirmation popup and a
 * published BuyPowerUpMsg, and the success or failure reply re-enables the buttons.
 */
using Foundation;
using Happy.Feedback_;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers {

	public class UIResult_Fraction : MonoBehaviour {

		#region KEYS
		/// <summary>
		/// Loader group passed to AssetProvider when Co_Start loads the story overlay asset.
		/// </summary>
		private const string LOADER_ID = "State://Race";
		/// <summary>
		/// SkipAnimations sets the main animator speed to this, so the remaining result animation
		/// plays five times faster.
		/// </summary>
		private const int SKIP_ANIMATOR_SPEED = 5;
		private const string LOG_TAG = "UI_RESULT_FRACTION";
		#endregion

		#region PUBLIC_MEMBERS
		public UI_Result UI_Result;
		public UI_HighlightStar HighlightStar;
		/// <summary>
		/// Counter i shows UI_Result.CashRewards[i]. SetupTexts hides the last entry when
		/// CashSponsorAvailable is false.
		/// </summary>
		public List<CashRewardCounterUI> CashRewardCounters;
		public Text Cash_Total;

		public GameObject BottomBar,
			BtnSkip,
			// Rewards
			MaterialRewardsGroup,
			PowerUpRewardsGroup;

		public HappyButton ContinueBtn,
			ToUpgradesBtn,
			ToHideoutBtn,
			ReRaceBtn;
		[SerializeField]
		UI_Results_Topbar Topbar;
		public Animator ContinueBtnAnimator,
			UpgradeBtnAnimator,
			ReRaceBtnAnimator;

		// MATERIAL REWARD CARDS
		public List<HappySpriteSelector>
			MaterialSpriteSelectors;
		/// <summary>
		/// Indexed in step with MaterialSpriteSelectors by SetupMaterialRewards, one badge and
		/// amount text per material card.
		/// </summary>
		public List<GameObject> MaterialQty;
		public List<HappyText> MaterialAmounts;

		// POWER UPS
		public List<HappySpriteSelector>
			PowerupSpriteSelectors;
		/// <summary>
		/// Button i buys UsedPowerUps[i]. BuyPowerup disables every button, and UpdatePowerUps
		/// re-enables the ones whose category is not equipped.
		/// </summary>
		public List<HappyButton>
			PowerupButtons;

		// CONTENT INFO
		public HappySpriteSelectorBase PlayerCarImage,
			OpponentCarImage;

		public HappyText PlayerName,
			OpponentName,
			PlayerImpactForce,
			OpponentImpactForce;

		public HappyButton ShareButton;
		public HappyImage ShareButtonImg;

		/// <summary>
		/// Set by the subscriptions at the end of Init and released in OnDestroy only when they are
		/// not null.
		/// </summary>
		private HappyMessageSubscriptionToken BuyPowerUpSuccessfullToken,
			BuyPowerUpUnsuccessfullToken;

		/// <summary>
		/// Top bar balance captured when a purchase starts. UpdatePowerUps shows the difference
		/// from it and does nothing while it is still null.
		/// </summary>
		private Currency _startCurrency;

		#endregion

		#region PRIVATE_MEMBERS
		[Inject]
		private IAudioController AudioController;

		[Inject] IPopupSystem
			PopupSystem;

		[Inject] UserAccount
			UserAccount;

		[Inject] IUnlockSystem<UnlockId>
			UnlockSystem;

		[Inject] IHappyMessengerHub
			MessageHub;

		[Inject] ILocalizationService
			LocalizationService;

		[Inject] ILocaTagStorage
			LocaStorage;

		/// <summary>
		/// While true, Update calls UpdateEveryplaySprite every frame until the share thumbnail
		/// exists.
		/// </summary>
		public bool WaitForEveryplaySprite;
		/// <summary>
		/// Set first in Init. Co_Skip waits for it, so a skip pressed before injection runs only
		/// after setup.
		/// </summary>
		public bool IsInitialized;
		public UI_BossOffer BossOffer;

		/// <summary>
		/// Handle of the running Co_Start, kept so SkipRewardCounters and OnDestroy can stop it
		/// through TaskManager.
		/// </summary>
		IEnumerator StartRoutine;

		StoryOverlay StoryOverlay;

		/// <summary>
		/// Working copy of the account's power-ups. Picks are removed from it so the same item is
		/// not offered twice, and UsedPowerUps holds the offered ones by button index.
		/// </summary>
		List<IPowerItemInfo> AvailablePowerUps;
		List<IPowerItemInfo> UsedPowerUps;
		#endregion

		[Inject]
		protected IAssetProvider AssetProvider;

		/// <summary>
		/// Set by ShowBossPopups, so Co_Skip starts the popup chain only if Co_Start has not
		/// reached it yet.
		/// </summary>
		bool BossPopupsShown = false;

		/// <summary>
		/// Shared by Co_Start and Co_Skip so the top bar currency change is played only once,
		/// whichever runs first.
		/// </summary>
		bool m_isCurrencyAnimationShown = false;
		#region SETUP_CALLS

		#region UNITY_CALLS

		/// <summary>
		/// Detaching before attaching keeps each handler on UI_Result's events exactly once.
		/// Removing a handler that was never added has no effect on a C# event.
		/// </summary>
		private void Awake () {
			DisconnectEvents ();
			ConnectEvents ();
		}

		private void ConnectEvents () {
			UI_Result.OnUIVisible += SetAnimators;
			UI_Result.OnShowResult += ShowResult;
		}

		/// <summary>
		/// Opens the PUPBank popup set to the opponent of the current race when it can be replayed,
		/// or otherwise to the opponent of the next campaign event. Its first button is disabled.
		/// </summary>
		public void ShowPUPBankPopup() {
			PopupSystem.ShowPopup("PUPBank",
				(UIPopupBase popup) =>
				{
					UIPopupPUPBank myPopup = popup as UIPopupPUPBank;
					if(CanReRace)
						myPopup.SetActualOpponent(UserAccount.SelectedRaceData.Opponent);
					else
					{
						RaceData nextCampaignData = UserAccount.GetNextCampaignEvent();
						OpponentData opponentData = new OpponentData(nextCampaignData.Opponent);
						myPopup.SetActualOpponent(opponentData);
					}

					myPopup.Buttons[0].DisableButton();
				},
				null
			);
		}
		#endregion UNITY_CALLS

		/// <summary>
		/// Runs after injection, so every [Inject] service is available here. It sets up the static
		/// content only. Reward counters are filled later by Co_Start or Skip, and the purchase
		/// messages are subscribed last.
		/// </summary>
		[PostInject]
		private void Init () {
			IsInitialized = true;

			if (UI_Result.Won) {
				AudioController.PlayMusic (AudioItems.Crashers_Win_Cuntaminate, false);
			} else {
				AudioController.PlayMusic (AudioItems.Crashers_Lose_DaveUnlimited, false);
			}
			SetupButtonStates ();
			SetupTexts ();

			PlayerCarImage.IconId = UI_Result.PlayerCarImage;
			OpponentCarImage.IconId = UI_Result.OpponentCarImage;
			// SetupPowerUps also hides the material reward group, so only one of the two reward
			// rows is ever visible.
			if (CanReRace)
				SetupPowerUps ();
			else
				PowerUpRewardsGroup.SetActive (false);

			// Shows the thumbnail now or starts polling for it in Update. Without sharing, the
			// share button is hidden.
			if (UI_Result.EveryplayAvailable) {
				UpdateEveryplaySprite ();
			} else {
				ShareButton.gameObject.SetActive (false);
			}

			HighlightStar.ShowAvailableUpgradeHighlight ();

			// For Grinder Races
			if ( UI_Result.Won && UserAccount.SelectedRaceData.RaceId.Contains("Grind"))
			{
				UserAccount.LoadAndSetNewGrinderRaceData( UserAccount.SelectedRaceData.RaceId );
			}
			// Independent of the grinder check above: a won race whose id contains "Special"
			// refreshes the special race data for its zone. An id containing both substrings
			// triggers both.
			if ( UI_Result.Won && UserAccount.SelectedRaceData.RaceId.Contains("Special"))
			{
				UserAccount.SetNewSpecialRaceData( UserAccount.SelectedRaceData.GetZoneIdFromId());
			}
			BuyPowerUpSuccessfullToken = MessageHub.Subscribe<BuyPowerUpMsg.Success> ( HandleBuyPowerUp );
			BuyPowerUpUnsuccessfullToken = MessageHub.Subscribe<BuyPowerUpMsg.Failure> ( HandleBuyPowerUpFail );
		}
		#endregion SETUP_CALLS

		#region RESULT_SCREEN_CALLS

		/// <summary>
		/// Handler for UI_Result.OnShowResult. Co_Start goes through TaskManager rather than
		/// StartCoroutine, so StartRoutine can later be stopped with TaskManager.StopRoutine.
		/// </summary>
		public void ShowResult () {
			AudioController
				.Play ( AudioItems.UI_Result_Screen );
			UI_Result.MainAnimator.SetBool ( "ShowResult" , true);

			StartRoutine = Co_Start ();
			TaskManager.StartRoutine ( StartRoutine );

			Topbar.TransitionIn ();
		}

		/// <summary>
		/// Continue is allowed in every case.
		/// </summary>
		private bool CanContinue {
			get {
				return true;
			}
		}

		private bool CanGoToUpgrades {
			get {
				return !UI_Result.IsTutorialRace;
			}
		}

		/// <summary>
		/// Also decides whether power-ups are offered in Init and which opponent ShowPUPBankPopup
		/// uses.
		/// </summary>
		private bool CanReRace {
			get {
				return ( UI_Result.CanReplay && !UI_Result.IsTutorialRace );
			}
		}

		private bool CanGoToHideout {
			get {
				return ( !UI_Result.IsTutorialRace );
			}
		}

		/// <summary>
		/// Handler for UI_Result.OnUIVisible, highlighting one button. With CanContinue always
		/// true, the re-race button is highlighted when it is allowed and interactable; otherwise
		/// Continue is.
		/// </summary>
		private void SetAnimators () {
			if ( CanGoToUpgrades && !CanContinue && !CanGoToHideout && !CanReRace ) {
				ToUpgradesBtn.Highlight ( true );
			} else if ( CanReRace && ReRaceBtn.interactable ) {
				ReRaceBtn.Highlight ( true );
			} else {
				ContinueBtn.Highlight ( true );
			}
		}

		/// <summary>
		/// Sets both car icons and hides the power-up row.
		/// </summary>
		private void SetupSprites () {
			PlayerCarImage.IconId = UI_Result.PlayerCarImage;
			OpponentCarImage.IconId = UI_Result.OpponentCarImage;
			PowerUpRewardsGroup.SetActive ( false );
		}

		/// <summary>
		/// Reward i fills card i, so the card lists need at least as many entries as rewards. Null
		/// entries leave their card unchanged. The quantity badge is turned on only for amounts
		/// above 1: an amount of 3 shows "3", an amount of 1 shows just the icon.
		/// </summary>
		private void SetupMaterialRewards () {
			PowerUpRewardsGroup.SetActive ( false );

			List<MaterialData> rewards = UI_Result.GetAllMaterialRewards ();
			for ( int i = 0; i < rewards.Count; i++ ) {
				if ( rewards[i] != null ) {
					//// SET IMAGE
					MaterialSpriteSelectors[i].IconId = rewards[i].ImgId;

					//// SET QTY
					if ( rewards[i].Amount > 1 ) {
						MaterialQty[i].SetActive ( true );
						MaterialAmounts[i].text =
							rewards[i].Amount.ToString ();
					}
				}
			}
		}
		#endregion RESULT_SCREEN_CALLS

		#region SETUP_CALLS
		/// <summary>
		/// The hideout button follows UI_Result.EveryplayAvailable, not one of the Can properties.
		/// </summary>
		private void SetupButtonStates () {
			ContinueBtn.interactable = CanContinue;
			ToHideoutBtn.interactable = UI_Result.EveryplayAvailable;
			ToUpgradesBtn.interactable = CanGoToUpgrades;
			ReRaceBtn.interactable = CanReRace;
		}

		private void SetupTexts () {
			if (!UI_Result.CashSponsorAvailable) {
				// Relies on CashRewardCounters being non-empty.
				CashRewardCounters[CashRewardCounters.Count - 1].Hide();
			}

			PlayerName.text = UI_Result.PlayerName;
			OpponentName.text = UI_Result.OpponentName;

			PlayerImpactForce.text = UI_Result.PlayerImpactForce.ToString ();
			OpponentImpactForce.text = UI_Result.OpponentImpactForce.ToString ();
		}

		/// <summary>
		/// Chooses the two offered power-ups from the reason the player lost, read from
		/// UserAccount.LossMessagingState. After a missed launch or missed gear shifts the first
		/// slot gets category 3 and the second category 1. For Multiple, Impossible and
		/// ImpossibleWithoutUpgrading the order is 1 then 3. Any other state takes the first two
		/// available items in list order. The power-up buttons are then enabled.
		/// </summary>
		private void SetupPowerUps()
		{
			// Number of offered slots. With count / 2 equal to 1, only i = 0 is the first slot in
			// each case below.
			int count = 2;

			PlayerCarImage.IconId = UI_Result.PlayerCarImage;
			OpponentCarImage.IconId = UI_Result.OpponentCarImage;
			MaterialRewardsGroup.SetActive(false);
			PowerUpRewardsGroup.SetActive(true);

			AvailablePowerUps = UserAccount.AvailablePowerUps.Cast<IPowerItemInfo>().ToList();

			UsedPowerUps = new List<IPowerItemInfo>();

			LossMessagingState state = UserAccount.LossMessagingState;

			for (int i = 0; i < count; ++i)
			{
				IPowerItemInfo powerUp = null;

				switch (state)
				{
					case LossMessagingState.MissedLaunch:
					case LossMessagingState.MissedGearShifts:
						if (i < count / 2)
						{
							powerUp = AvailablePowerUps.Find(x => x.Category == 3);
						}
						else
						{
							powerUp = AvailablePowerUps.Find(x => x.Category == 1);
						}
						UsedPowerUps.Insert(i, powerUp);
						AvailablePowerUps.Remove(powerUp);
						break;
					case LossMessagingState.Multiple:
						if (i < count / 2)
						{
							powerUp = AvailablePowerUps.Find(x => x.Category == 1);
						}
						else
						{
							powerUp = AvailablePowerUps.Find(x => x.Category == 3);
						}
						UsedPowerUps.Insert(i, powerUp);
						AvailablePowerUps.Remove(powerUp);
						break;
					case LossMessagingState.ImpossibleWithoutUpgrading:
					case LossMessagingState.Impossible:
						if (i < count / 2)
						{
							powerUp = AvailablePowerUps.Find(x => x.Category == 1);
						}
						else
						{
							powerUp = AvailablePowerUps.Find(x => x.Category == 3);
						}
						UsedPowerUps.Insert(i, powerUp);
						AvailablePowerUps.Remove(powerUp);
						break;
					default:
						// The default case does not remove items, since the index alone keeps the
						// two picks apart.
						UsedPowerUps.Insert(i, AvailablePowerUps[i]);
						break;
				}
			}


			// Each selector reads UsedPowerUps by index, so there must be no more selectors than
			// chosen power-ups.
			for (int k = 0; k < PowerupSpriteSelectors.Count; ++k)
			{
				PowerupSpriteSelectors[k].SetInstant(UsedPowerUps[k].IconId);
			}

			for (int i = 0; i < PowerupButtons.Count; i++)
			{
				PowerupButtons[i].interactable = true;
			}
		}
		#endregion SETUP_CALLS

		#region BUTTON_PRESSES
		/// <summary>
		/// id indexes UsedPowerUps. Disabling every power-up button keeps a second purchase from
		/// starting while this one is open. In the popup, button 0 buys with hard currency, button
		/// 1 is hidden and button 2 cancels and re-enables the buttons.
		/// </summary>
		public void BuyPowerup(int id)
		{
			_startCurrency = new Currency(Topbar.SoftCurrency, Topbar.HardCurrency);
	
			for (int i = 0; i < PowerupButtons.Count; ++i)
			{
				PowerupButtons[i].interactable = false;
			}
			// An 'as' cast gives null when the item is not a PowerUpInfo. The yes handler in
			// Co_ConfirmPopup throws in that case.
			PowerUpInfo _powerUpInfo = (UsedPowerUps[id] as PowerUpInfo);
			PopupInfo buyPowerUpInfo = PopupSystem.GetPredefinedPopupInfo ("PowerupPurchase");


				PopupSystem.ShowPopup<RaceStateId>(buyPowerUpInfo, RaceStateId.Result,
					(UIPopupBase popup) => 
					{
						UIPopupPowerupPurchase myPopup = popup as UIPopupPowerupPurchase;
				
						myPopup.SetupPowerupInfo (UsedPowerUps [id]);	
												
						myPopup.Buttons [0].onClick.AddListener ( delegate() {																					
							// The confirmation opens from OnClosePopup, so it starts only after
							// this popup has finished closing.
							myPopup.OnClosePopup += () => 
							{
								ShowPurchaseConfirmationPopup (_powerUpInfo,CurrencyId.HardCurrency);		
							};
					
							myPopup.Close ();
					
				 	}); 	 
					
					myPopup.Buttons[1].gameObject.SetActive(false);
					 // idx 2 is cancel button
					myPopup.Buttons [2].onClick.AddListener ( () => 
					{
						myPopup.Close ();
						UpdatePowerUps();
					});				 
				}, 
				null
			);
			
			
		}


		/// <summary>
		/// Waits two end-of-frames and then until UI_Result.PopupsOpen reaches zero before building
		/// the ConfirmPurchase popup. Its text takes the PUP, AMOUNT and CURRENCY tags set below.
		/// Yes publishes a BuyPowerUpMsg for one item, and the success or failure handlers then
		/// refresh the buttons. No refreshes them directly.
		/// </summary>
		IEnumerator Co_ConfirmPopup(PowerUpInfo powerUp, CurrencyId currId)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			while(UI_Result.PopupsOpen > 0)
				yield return null;
			
			PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ConfirmPurchase");
			info.TitleId = "UI_Purchase_Confirmation_Title";
			info.MessageId = "UI_Purchase_Confirmation_DWeb_Text";
			int _currencyAmount = 0;
			string _currency = string.Empty;
			// For any other CurrencyId the amount stays 0 and the currency text stays empty.
			switch (currId)
			{
				case CurrencyId.SoftCurrency:
					_currency = LocalizationService.GetLocalizedText("UI_Cash");
					_currencyAmount = powerUp.Cost.SoftCurrency;
					break;
				case CurrencyId.HardCurrency:
					_currency = LocalizationService.GetLocalizedText("UI_Gold");
					_currencyAmount = powerUp.Cost.HardCurrency;
					break;
			}
			string _pup = LocalizationService.GetLocalizedText(powerUp.LocalizedTitleId);
			
			LocaStorage.SetLocaTag("PUP", _pup);
			// The custom format prints the cost as a whole number with the current culture's group
			// separators.
			LocaStorage.SetLocaTag("AMOUNT", string.Format("{0:#,#.}", _currencyAmount));
			LocaStorage.SetLocaTag("CURRENCY", _currency);

			// The popup count is checked again, so the confirmation is shown only if no other
			// popup opened after the wait.
			if (UI_Result.PopupsOpen <= 0)
			{
				PopupSystem.ShowPopup<RaceStateId>(info, RaceStateId.Result,
					(UIPopupBase popup) =>
					{
						UIPopupButtonText myPopup = popup as UIPopupButtonText;
				
						// Yes Button
						myPopup.Buttons [0].onClick.AddListener (() =>
						{
							myPopup.Close ();
							if (powerUp == null)
							{
								throw new InvalidCastException ("Argument is no valid PowerUpInfo.");
							}
							MessageHub.Publish (new BuyPowerUpMsg (this, powerUp, currId, 1));

						});

						// No Button
						myPopup.Buttons [1].onClick.AddListener (() =>
						{
							myPopup.Close ();
							UpdatePowerUps();			
						});				 
					},
					null
				);
			}
			
		}

		/// <summary>
		/// Runs Co_ConfirmPopup through TaskManager, so it is not tied to this component's
		/// coroutines.
		/// </summary>
		void ShowPurchaseConfirmationPopup(PowerUpInfo powerUp, CurrencyId currId)
		{
			TaskManager.StartRoutine (Co_ConfirmPopup(powerUp, currId));
		}

		/// <summary>
		/// Runs on BuyPowerUpMsg.Success: refreshes the buttons and top bar, then equips the bought
		/// power-up on the account.
		/// </summary>
		void HandleBuyPowerUp (BuyPowerUpMsg.Success obj)
		{
			UpdatePowerUps ();
			UserAccount.EquipPowerUp(obj.PowerUp);
		}
		
		void HandleBuyPowerUpFail(BuyPowerUpMsg.Failure obj)
		{
			UpdatePowerUps ();
		}

		/// <summary>
		/// Returns early until a purchase has started and power-ups were chosen. A button is
		/// re-enabled only when EquippedPowerups has no key "C" plus its category; category 3
		/// checks "C3", for example. The top bar then shows the account balance minus the snapshot:
		/// a snapshot of 500 gold and a balance of 450 gives -50.
		/// </summary>
		void UpdatePowerUps()
		{
			if (UsedPowerUps == null || _startCurrency == null)
				return;
			
			bool foundPowerUp = false;
			// Reads UsedPowerUps by button index, so there must be a chosen power-up for every
			// button.
			for (int i = 0; i < PowerupButtons.Count; ++i)
			{
				int currentCategory = UsedPowerUps[i].Category;
				foundPowerUp = UserAccount.EquippedPowerups.Keys.Any (Category => Category ==  "C" + currentCategory);
				if (!foundPowerUp) {
					PowerupButtons [i].interactable = true;
				}
			}

			Currency endCurrency = new Currency (
				UserAccount.Currency.SoftCurrency - _startCurrency.SoftCurrency,
				UserAccount.Currency.HardCurrency - _startCurrency.HardCurrency);
			
			Topbar.ShowTextCurrencyChange(_startCurrency, endCurrency, true);
		}

		/// <summary>
		/// Returns false for no car or a car whose soft-currency cost is more than the balance. A
		/// car other than the last one prompted resets the counter and prompts. For the same car
		/// the counter goes 0 to 1 to 2 with no prompt and is reset with a prompt at 2, so after
		/// the first prompt it shows again every third time. Co_Start records the car only when
		/// this returns true.
		/// </summary>
		private bool ShouldShowCanBuyPrompt(CarBaseValues pCar)
		{
			if (pCar == null) 
				return false;
			
			if (pCar.Cost.SoftCurrency > UserAccount.Currency.SoftCurrency)
				return false;
			
			if (UserAccount.LastCarPrompted != pCar.AssetId) {
				UserAccount.BuyPrompts = 0;
				return true;
			} else {
				if( UserAccount.BuyPrompts == 2) {
					UserAccount.BuyPrompts = 0;
					return true;
				} else {
					UserAccount.BuyPrompts++;
					return false;
				}
			}
		}
		#endregion BUTTON_PRESSES

		#region ANIMATION_CALLS

		/// <summary>
		/// Reads rewards by index up to the shorter of the two lists. It counts the rewards, shows
		/// the currency change once, waits for the boss popup chain, then may show the car prompt.
		/// Skip stops it partway, so each step must leave the screen in a usable state.
		/// </summary>
		private IEnumerator Co_Start () {
			List<UI_Result.CashReward> cashRewards = UI_Result.CashRewards;
			// Every counter shows "0" before the 2.5 s pause, whether or not its reward is zero.
			for (int i = 0; (i < cashRewards.Count) && (i < CashRewardCounters.Count); i++) {
				UI_Result.CashReward reward = cashRewards[i];

				if (reward.RewardAmount == 0) {
					CashRewardCounters[i].RewardAmountCounter.Text.text = "0";
				} else {
						CashRewardCounters[i].RewardAmountCounter.Text.text = "0";
				}
			}

			yield return new WaitForSeconds ( 2.5f );

			// Rewards are counted from 0 to their amount one after another, 0.2 s each. Three
			// non-zero rewards take about 0.6 s, and zero rewards are skipped with no wait.
			for (int i = 0; (i < cashRewards.Count) && (i < CashRewardCounters.Count); i++) {
				UI_Result.CashReward reward = cashRewards[i];
				if ( reward.RewardAmount == 0 ) {
					continue;	// Can't count to zero, doesn't make a sound either.
				}

				CashRewardCounters[i].RewardAmountCounter.NumberFormatting = string.Empty;
				CashRewardCounters[i].RewardAmountCounter.StartValue = 0;
				CashRewardCounters[i].RewardAmountCounter.TargetValue = cashRewards[i].RewardAmount;
				CashRewardCounters[i].RewardAmountCounter.AnimationLength = 0.2f;
				CashRewardCounters[i].RewardAmountCounter.enabled = true;


				yield return new WaitForSeconds ( CashRewardCounters[i].RewardAmountCounter.AnimationLength );
			}

			// Show the stat box for cash acquired
			if ( !m_isCurrencyAnimationShown ) {
				m_isCurrencyAnimationShown = true;
				// This local hides the field of the same name, so the purchase snapshot used by
				// UpdatePowerUps is not changed here.
				Currency _startCurrency = new Currency (Topbar.startSoftCurrency, Topbar.startHardCurrency);
				Currency _currencyChange = new Currency (UI_Result.TotalCashReward, UI_Result.TotalGoldReward );
				Topbar.ShowCurrencyChange (_startCurrency, _currencyChange, true);
			}

			Cash_Total.text = UI_Result.TotalCashReward.ToString ();
			AudioController.Play(AudioItems.UI_Stat_End);

			yield return new WaitForSeconds ( 1.0f );

			// Co_Start waits for the whole boss popup chain before the car prompt, so the story
			// overlay never opens during those popups.
			yield return ShowBossPopups().WaitInCoroutine();

			// Picks the next car that can be purchased in the weight class of the current car,
			// then asks whether to prompt for it.
			CarBaseValues car = UserAccount.UnlockedCars
				.GetNextPurchasableCarInClass(UserAccount.CurrentCar.WeightClass);

			bool should_prompt = ShouldShowCanBuyPrompt(car);

			if (should_prompt) {
				// Recorded so later calls to ShouldShowCanBuyPrompt count prompts for this car.
				UserAccount.LastCarPrompted = car.AssetId;

				// Loads the overlay under LOADER_ID and waits for its registration before
				// instantiating it by name.
				yield return AssetProvider.LoadAssetAsync("UI_StoryOverlay", LOADER_ID, 0).WaitInCoroutine();
				yield return AssetProvider.AssetLoader.WaitForRegister("UI_StoryOverlay");

				GameObject overlayGo = AssetProvider.Instantiate("UI_StoryOverlay", GetType());
				StoryOverlay storyOverlay = overlayGo.GetComponent<StoryOverlay>();

				StoryOverlay = storyOverlay;

				// Two left-side panes with the same character and title, differing only in their
				// text id, shown in order.
				var buy_car = new List<StoryDialogue>();

				var pane = new StoryDialogue();
				pane.CharacterIconId = "Char_Cleaver";
				pane.LocalizedTextId = "CARCASH_01_MENTOR";
				pane.LocalizedTitleId = "CLEAVER_DRIVER";
				pane.PanelType = PanelType.Left;
				buy_car.Add(pane);

				pane = new StoryDialogue();
				pane.CharacterIconId = "Char_Cleaver";
				pane.LocalizedTextId = "CARCASH_02_MENTOR";
				pane.LocalizedTitleId = "CLEAVER_DRIVER";
				pane.PanelType = PanelType.Left;
				buy_car.Add(pane);

				StoryOverlay.ShowStorySequence(buy_car);
			}
		}

		#region BOSS_FIGHT_STUFF
		/// <summary>
		/// Wraps the reward step as a Task for the popup chain. Without boss rewards it is just a
		/// 1.5 s wait.
		/// </summary>
		public Task ShowBossRewardPopup()
		{
			return UI_Result.BossRewards == null
				? Task.StartCoroutineAsTask(SkipRewardPopup(), string.Empty)
				: Task.StartCoroutineAsTask(ShowRewardPopup(UI_Result.BossRewards, false), string.Empty);
		}

		IEnumerator SkipRewardPopup()
		{
			yield return new WaitForSeconds ( 1.5f );
		}

		/// <summary>
		/// Checks every end of frame until the popup system calls the close callback, so the Task
		/// ends when the popup closes.
		/// </summary>
		IEnumerator ShowRewardPopup(BossRewardData bossRewardData, bool triggerChangeMsg)
		{
			PopupInfo info = PopupSystem.GetPredefinedPopupInfo("SimpleRewardPopup");

			bool popupDone = false;

			PopupSystem.ShowPopup<RaceStateId>(info, RaceStateId.Result,
				popup => SetupSimpleRewardPopup(popup, bossRewardData, triggerChangeMsg),
				() => popupDone = true
			);

			while (!popupDone)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Shows a car reward when the boss reward names a car, otherwise a currency reward. Its
		/// first button credits UI_Result.BossRewards, which is the same object ShowBossRewardPopup
		/// passes in.
		/// </summary>
		void SetupSimpleRewardPopup(UIPopupBase popup, BossRewardData bossReward, bool triggerChangeMsg)
		{
			UI_Popup_Rewards rewardPopup = popup as UI_Popup_Rewards;

			if (bossReward.Car != null)
			{
				CarConfigValues car = new CarConfigValues {CarId = bossReward.Car};
				rewardPopup.SetupForCarReward(car);
			}
			else
			{
				rewardPopup.SetupForCurrencyReward(bossReward.Currency, "Gold_1_ImgId");
			}

			rewardPopup.Buttons[0].onClick.AddListener (() =>
			{
				// Add the reward to the user account, this can't be added earlier.
				UserAccount.Currency.SoftCurrency += UI_Result.BossRewards.Currency.SoftCurrency;
				UserAccount.Currency.HardCurrency += UI_Result.BossRewards.Currency.HardCurrency;

				// The start value is the balance after crediting minus the reward: 100 gold after
				// a 20 gold reward gives a start of 80 and a change of 20.
				Currency startChange = new Currency (UserAccount.Currency.SoftCurrency - 
					UI_Result.BossRewards.Currency.SoftCurrency, 
					UserAccount.Currency.HardCurrency - UI_Result.BossRewards.Currency.HardCurrency);
				
				Currency totalChange = new Currency (UI_Result.BossRewards.Currency.SoftCurrency, UI_Result.BossRewards.Currency.HardCurrency);
				
				Topbar.ShowCurrencyChange(startChange, totalChange, true);

				rewardPopup.Close ();
			});

			 
		}

		/// <summary>
		/// Shows the boss offer when the account has one with an id; otherwise this step is a 0.2 s
		/// wait.
		/// </summary>
		public Task ShowBossOfferPopup()
		{
			return UserAccount.BossOffer != null && UserAccount.BossOffer.OfferId != null
				? Task.StartCoroutineAsTask(BossOffer.ShowBossOffer(), string.Empty)
				: Task.StartCoroutineAsTask(SkipBossOfferPopup(), string.Empty);
		}

		IEnumerator SkipBossOfferPopup()
		{
			yield return new WaitForSeconds ( 0.2f );
		}

		/// <summary>
		/// Also runs in the editor. When sharing is not available it logs a warning and returns an
		/// empty task, so the chain continues at once.
		/// </summary>
		public Task ShowBossSharePopup()
		{
			Feedback.Log(LOG_TAG, "Share worth race found:");
			if(UI_Result.EveryplayAvailable || Application.isEditor){
				return Task.StartCoroutineAsTask(Co_ShowBossSharePopup(), string.Empty);
			} else {
				Feedback.Warning(LOG_TAG, "Share worth race found, but Everyplay is disabled");
				return Task.EmptyTask;
			}
		}

		/// <summary>
		/// Uses the predefined share popup with only a new title and no setup, and finishes when it
		/// closes.
		/// </summary>
		IEnumerator Co_ShowBossSharePopup()
		{
			PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ShareWithEveryplay");
			info.TitleId= "UI_PopupSharePlayTitle";

			bool popupDone = false;

			PopupSystem.ShowPopup<RaceStateId>(info, RaceStateId.Result,
				popup => { },
				() => popupDone = true
			);

			while (!popupDone)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		#endregion BOSS_FIGHT_STUFF

		// ----------------------------------------------------------------------------
		public void Skip () {
			// Co_Skip runs as a Unity coroutine on this component, unlike Co_Start, which runs
			// through TaskManager.
			StartCoroutine ( Co_Skip () );
		}

		/// <summary>
		/// Hides the skip button, speeds up the animator, stops Co_Start and writes the final
		/// reward values. It then does the one-time currency display and boss popups that Co_Start
		/// may not have reached. The popup Task is started but not waited for.
		/// </summary>
		private IEnumerator Co_Skip () {
			while (!IsInitialized) {
				yield return null;
			}
			BtnSkip.SetActive ( false );
			SkipAnimations ();
			SkipRewardCounters ();

			// Show the stat box for cash acquired
			if ( !m_isCurrencyAnimationShown ) {
				m_isCurrencyAnimationShown = true;
				Currency startCurrency = new Currency (Topbar.startSoftCurrency, Topbar.startHardCurrency);
				Currency _currencyChange = new Currency (UI_Result.TotalCashReward, UI_Result.TotalGoldReward );
				Topbar.ShowCurrencyChange (startCurrency, _currencyChange, true);
			}

			if (!BossPopupsShown)
			{
				ShowBossPopups ();
			}
		}

		/// <summary>
		/// Sets the flag before the chain starts, so a skip during the chain does not start it
		/// again.
		/// </summary>
		Task ShowBossPopups()
		{
			BossPopupsShown = true;
			return Task.StartCoroutineAsTask(Co_ShowBossPopups(), string.Empty);
		}

		/// <summary>
		/// Order: boss reward or its wait, then the share popup if the player won and the race is
		/// share-worthy, then the boss offer only when there is a boss reward and an offer with an
		/// id.
		/// </summary>
		IEnumerator Co_ShowBossPopups()
		{
			yield return ShowBossRewardPopup().WaitInCoroutine();

			if (UserAccount.LastRaceResult.PlayerIsWinner && UI_Result.RaceIsShareWorthy)
			{
				yield return ShowBossSharePopup ().WaitInCoroutine ();
			}
			if (UI_Result.BossRewards != null && UserAccount.BossOffer != null && UserAccount.BossOffer.OfferId != null) {
				yield return ShowBossOfferPopup ().WaitInCoroutine ();
			}
		}

		private void SkipAnimations () {
			UI_Result.MainAnimator.speed = SKIP_ANIMATOR_SPEED;
		}

		/// <summary>
		/// Co_Start is stopped first so it cannot write counters after this. This loop runs over
		/// the rewards only, so there must be a counter for every reward. Disabling each animated
		/// counter keeps the written final amount on screen.
		/// </summary>
		private void SkipRewardCounters () {
			TaskManager.StopRoutine(StartRoutine);
			List<UI_Result.CashReward> rewards = UI_Result.CashRewards;
			for (int i = 0; i < rewards.Count; i++) {
				UI_Result.CashReward reward = rewards[i];
				if (reward.RewardAmount > 0) {
					CashRewardCounters[i].RewardAmountCounter.Text.text = rewards[i].RewardAmount.ToString ();
				} else {
					CashRewardCounters[i].RewardAmountCounter.Text.text = "0";
				}

				CashRewardCounters[i].RewardAmountCounter.enabled = false;
			}

			Cash_Total.text = UI_Result.TotalCashReward.ToString ();
			AudioController.Play(AudioItems.UI_Stat_End);
		}
		#endregion ANIMATION_CALLS

		#region CLEANUP
		/// <summary>
		/// Stops Co_Start and detaches the UI_Result handlers. It unsubscribes only the tokens that
		/// Init actually created.
		/// </summary>
		private void OnDestroy() {
			TaskManager.StopRoutine(StartRoutine);
			DisconnectEvents();
			if (BuyPowerUpSuccessfullToken != null) {
				MessageHub.Unsubscribe<BuyPowerUpMsg.Success> ( BuyPowerUpSuccessfullToken );
			}
			if (BuyPowerUpUnsuccessfullToken != null) {
				MessageHub.Unsubscribe<BuyPowerUpMsg.Failure> ( BuyPowerUpUnsuccessfullToken );
			}
		}

		private void DisconnectEvents() {
			UI_Result.OnUIVisible -= SetAnimators;
			UI_Result.OnShowResult -= ShowResult;
		}
		#endregion CLEANUP

		#region UPDATES
		/// <summary>
		/// Keeps polling only while UpdateEveryplaySprite has found no thumbnail.
		/// </summary>
		private void Update () {
			if ( WaitForEveryplaySprite ) {
				UpdateEveryplaySprite ();
			}
		}

		/// <summary>
		/// With no thumbnail yet, sets the flag so Update tries again next frame. Once it exists,
		/// puts it on the share button, makes the image opaque white so the sprite shows untinted,
		/// and stops polling.
		/// </summary>
		private void UpdateEveryplaySprite () {
			Sprite thumbSprite = UI_Result.EveryplayThumbnail;
			if ( thumbSprite == null ) {
				WaitForEveryplaySprite = true;
			} else {
				ShareButtonImg.sprite = thumbSprite;
				ShareButtonImg.color = new Color  (1,1,1  );
				WaitForEveryplaySprite = false;
				Feedback.Log("UIRace_Fraction", "Setting everyplay Sprite");
			}
		}

		#endregion

		#region Inner Classes

		/// <summary>
		/// Serializable so each entry's fields can be assigned in the inspector list. Hide and Show
		/// switch the container, the name text and the counter object together.
		/// </summary>
		[Serializable]
		public class CashRewardCounterUI {
			public Text RewardNameText;
			public UIAnimatedCounter_Fraction RewardAmountCounter;
			public GameObject RewardContainer;

			public void Hide()
			{
				SetActivation(false);
			}

			public void Show()
			{
				SetActivation(true);
			}

			private void SetActivation(bool activation)
			{
				RewardContainer.SetActive(activation);
				RewardNameText.gameObject.SetActive(activation);
				RewardAmountCounter.gameObject.SetActive(activation);
			}
		}

		#endregion
	}
}
