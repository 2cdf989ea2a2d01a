/*
 * Drives the top bar: currency counters, XP bar, car image, health bar, back/options buttons and
 * the timed shop offer countdown. Awake subscribes to UI_Topbar events, the timed offer refresher
 * and two message hub messages, and OnDestroy removes each one. Currency changes play a short
 * counting coroutine and then, as a continuation, check the shown number against the account.
 * Offer state spans three fields: a timer that counts down from the last refresh, a visibility
 * flag from the shop and an enabled flag. Entering a race freezes the health updates, animates the
 * race cost as damage and then publishes the move to the race state.
 */
using UnityEngine;
using UnityEngine.UI;
using Happy;
using Happy.Messages;
using Happy.Feedback_;
using System.Collections;
using Happy.UI;
using Crashers.GameStates;
using Foundation;
using Zenject;

namespace Crashers
{
	public class UITopbar_Fraction : MonoBehaviour 
	{
		public UI_Topbar UI_Topbar;

		// Stats
		public Text SoftCurrency;
		public Text HardCurrency;
		public Text OptionText;
		public HappyImage OptionsIcon;

		// Car Image
		public HappySpriteSelector CarSpriteSelector;

		// XP Bar
		public HappyDuochromeImage XPBar;
		public Text XPText;

		// Buttons
		public GameObject BackButton;
		public GameObject OptionsButton;
		public GameObject CurrencyButton;
		public GameObject GoldButton;
		public GameObject HealthPlusButton;

        public UIHealthBarHandler HealthBarHandler;

		[SerializeField] private UI_SecondsCounter TimedOfferDurationCounter;
        
        /// <summary>
        /// Set by ShowTimedOfferDuration; while true, FixedUpdate counts m_SpecialOfferTimer down.
        /// </summary>
        private bool m_SpecialOfferEnabled = false;
		/// <summary>
		/// Seconds left on the shortest shop offer, counted down so a countdown started later by
		/// ShopSpecialOffer starts from the remaining time.
		/// </summary>
		private float m_SpecialOfferTimer = 0;
		private bool m_isShopTimedOfferActive = false; 		// True while the shop offer is visible.

		private HappyMessageSubscriptionToken m_enterRaceToken;

        [Inject] private IHappyMessengerHub MessageHub;
        [Inject] private UserAccount UserAccount;
        [Inject] private IBalanceDataProvider BalanceDataProvider;
        [Inject] private TimedOfferDataContainer TimedOfferDataContainer;

        // Optimization
        private int OldSoftCurrency;
        private int OldHardCurrency;
        
		// currency changed effect
		public ParticleSystem FXGainedCredits;
		public ParticleSystem FXGainedGold;
		public ParticleSystem FXLostCredits;
		public ParticleSystem FXLostGold;

		#region Unity Events
        void Awake() 
        {
            // Events
            UI_Topbar.OnAccountChanged += UpdateValues;
            UI_Topbar.OnShowBackButtonChanged += ShowBackButton;
            UI_Topbar.OnPlayerCurrencyChange += ShowCurrencyChange;
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived += RefreshTimedOffers;
			// Applies the offers already held by the container at once, instead of waiting for the
			// next refresh event.
			RefreshTimedOffers(TimedOfferDataContainer.UpdatedTimedOffers);
			UI_Topbar.OnHideSpecialOfferReceived += ShopSpecialOffer;
			m_enterRaceToken = MessageHub.Subscribe<EnterRaceMessage>(EnteringRace);

            CarmaTutorialButtonLocksToken = MessageHub.Subscribe<CarmaTutorialButtonLocksMessage>(HandleCarmaTutorialButtonLocks);
            // Hide all currency gain/loss effects
            FXGainedCredits.gameObject.SetActive (false);
			FXGainedGold.gameObject.SetActive (false);

			FXLostCredits.gameObject.SetActive (false);
			FXLostGold.gameObject.SetActive (false);

            // Show back button status
            ShowBackButton( UI_Topbar.ShowBackButton );

            SetInitialValues ();

            UpdateCarImage(UI_Topbar.PlayerCarImgId);

            // Locks the health button until the car health intro unlock is done;
            // UpdateCarHealthState releases it on the first check after the unlock.
            if (!UI_Topbar.GetUnlockSystem().IsUnlocked(UnlockId.CarHealthIntroDone))
            {
                UI_Topbar.SetHealthButtonEnabled(false);
                HealthButtonLocked = true;
            }
        }

        private void ShowBackButton( bool showBackButton )
        {
			BackButton.SetActive( showBackButton );
			OptionsButton.SetActive( !showBackButton );
        }
		#endregion

		#region Update
        /// <summary>
        /// Once a race is being entered, the per-frame health refresh stops so it cannot overwrite
        /// the damage animation.
        /// </summary>
        void Update()
        {
            if (StopUpdatingHealthWhileEnteringRace)
                return;

             UpdateCarHealthState();
        }

		/// <summary>
		/// Inside FixedUpdate, Time.deltaTime gives the fixed step, so the timer loses real seconds
		/// at any frame rate.
		/// </summary>
		private void FixedUpdate()
		{
			if (m_SpecialOfferEnabled)
			{
				m_SpecialOfferTimer -= Time.deltaTime;
			}
		}
		#endregion

		#region Back Button
        public void PressBackButton()
        {
            UI_Topbar.GoBack();
        }
		#endregion

		#region Events
		void OnDestroy()
		{
			// Events
			UI_Topbar.OnShowBackButtonChanged -= ShowBackButton;
            UI_Topbar.OnAccountChanged -= UpdateValues;
            UI_Topbar.OnPlayerCurrencyChange -= ShowCurrencyChange;
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived -= RefreshTimedOffers;
			UI_Topbar.OnHideSpecialOfferReceived -= ShopSpecialOffer;

			MessageHub.Unsubscribe<EnterRaceMessage>(m_enterRaceToken);
            MessageHub.Unsubscribe<CarmaTutorialButtonLocksMessage>(CarmaTutorialButtonLocksToken);
        }

        /// <summary>
        /// Each currency text is written only when its value changed; the car image, health state
        /// and XP are refreshed on every account change.
        /// </summary>
        void UpdateValues(UserAccount userAccount)
        {
            int softCurrency = UI_Topbar.SoftCurrency;
            if( OldSoftCurrency != softCurrency )
            {
                OldSoftCurrency = softCurrency;
                SoftCurrency.text = softCurrency.ToString();
            }

            int hardCurrency = UI_Topbar.HardCurrency;
            if( OldHardCurrency != hardCurrency )
            {
                OldHardCurrency = hardCurrency;
                HardCurrency.text = hardCurrency.ToString();
            }

            UpdateCarImage(UI_Topbar.PlayerCarImgId);
            UpdateCarHealthState();
			UpdatePlayerExperience();
        }

        /// <summary>
        /// Writes both currencies without comparing and seeds the Old* cache, so the first
        /// UpdateValues only rewrites values that really differ.
        /// </summary>
        void SetInitialValues()
        {
            int softCurrency = UI_Topbar.SoftCurrency;

            SoftCurrency.text = softCurrency.ToString();
            OldSoftCurrency = softCurrency;

            int hardCurrency = UI_Topbar.HardCurrency;
            HardCurrency.text = hardCurrency.ToString();
            OldHardCurrency = hardCurrency;

            SetupHealthBar();

			UpdatePlayerExperience();
        }

        void SetupHealthBar()
        {
            float health = UI_Topbar.PlayerUpdatedHealth;
            float fullHealthLine = UI_Topbar.PlayerFullHealth;
            float overdriveLine = UI_Topbar.PlayerOverdrivelHealth;

            HealthBarHandler.Setup(health, fullHealthLine, 25, overdriveLine);
        }

		/// <summary>
		/// The bar fill is the XP ratio, for example 30 of 120 gives 0.25. An xpMax of zero yields
		/// an infinite or NaN fill rather than an exception, because the math is in float.
		/// </summary>
		private void UpdatePlayerExperience()
		{
			float xpMax = UI_Topbar.XpToNextLevel;
			float currentXp = UI_Topbar.CurrentXP;
			XPBar.fillAmount = currentXp / xpMax;
			PlayerLevelText.text = UI_Topbar.PlayerLevel.ToString();
		}

		void UpdateCarImage(string carId)
		{
			CarSpriteSelector.SetInstant(carId);
		}

        bool HealthButtonLocked;
        /// <summary>
        /// Set by EnteringRace to pause the health refresh in Update.
        /// </summary>
        bool StopUpdatingHealthWhileEnteringRace;

        void UpdateCarHealthState()
        {
            if (HealthButtonLocked && UI_Topbar.GetUnlockSystem().IsUnlocked(UnlockId.CarHealthIntroDone))
            {
                HealthButtonLocked = false;
                UI_Topbar.SetHealthButtonEnabled(true);
            }

            HealthBarHandler.UpdateHealthBar(UI_Topbar.PlayerUpdatedHealth);
        }

		void FillImage(HappyDuochromeImage image, float fill)
		{
			image.fillAmount = fill;
		}

		public void ShowOptionsMenu()
		{
			UI_Topbar.ShowOptionsMenu();
		}

		/// <summary>
		/// Soft and hard currency are handled separately and only when their change is non-zero;
		/// the sign of the change picks the gain or loss effect.
		/// </summary>
		void ShowCurrencyChange(Currency startCurrency, Currency currencyChange, bool triggerChangeMsg)
		{
			if (currencyChange.SoftCurrency != 0)
			{
				ShowCreditsChangedEffect(currencyChange.SoftCurrency > 0);
				SetupAndPlayCountAnimation(startCurrency.SoftCurrency, currencyChange.SoftCurrency, SoftCurrency, CurrencyId.SoftCurrency, triggerChangeMsg);	
			}				

			if (currencyChange.HardCurrency != 0)
			{
				ShowGoldChangedEffect(currencyChange.HardCurrency > 0);
				SetupAndPlayCountAnimation(startCurrency.HardCurrency, currencyChange.HardCurrency, HardCurrency, CurrencyId.HardCurrency, triggerChangeMsg);	
			}					
		}

		/// <summary>
		/// The target is start plus change, so a start of 100 and a change of -30 counts down to
		/// 70. After the coroutine ends, the continuation checks the shown number and may send the
		/// change message.
		/// </summary>
		void SetupAndPlayCountAnimation(int startValue, int currencyChangeValue, Text targetText, CurrencyId currId, bool triggerChangeMsg)
		{					
			int _targetValue = startValue + currencyChangeValue;
			Task.StartCoroutineAsTask(ShowCurrencyCounting(targetText, startValue, _targetValue), string.Empty)
				.ContinueWith(x => 
				{
					CheckForCorrectTargetValue(_targetValue, currId);

					if (triggerChangeMsg)
					{
						UI_Topbar.TriggerChangeMsg();
					}						
				});
		}

		/// <summary>
		/// Lerps for 0.5 seconds and rounds each frame. With 100 to 70, a progress of 0.5 shows 85.
		/// The final write after the loop makes the text end exactly on goalValue.
		/// </summary>
		IEnumerator ShowCurrencyCounting(Text targetCurrency, int startValue, int goalValue)
		{
			float duration = 0.5f;

			int currentValue = startValue;	

			for (float timer = 0; timer < duration; timer += Time.deltaTime)
			{
				float progress = timer / duration;

				currentValue = Mathf.RoundToInt(Mathf.Lerp(startValue, goalValue, progress));

				targetCurrency.text = currentValue.ToString();
				yield return null;
			}

			targetCurrency.text = goalValue.ToString();
		}

		/// <summary>
		/// If the account balance no longer equals the animated target, for example because another
		/// change arrived during the count, the text is overwritten with the account value. Any
		/// currId other than SoftCurrency is checked against gold.
		/// </summary>
		private void CheckForCorrectTargetValue(int reachedValue, CurrencyId currId)
		{
			if (currId == CurrencyId.SoftCurrency)
			{
				if (reachedValue != UI_Topbar.UserAccountCredits)
				{
					SoftCurrency.text = UI_Topbar.UserAccountCredits.ToString();				
				}
			}
			else if (reachedValue != UI_Topbar.UserAccountGold)
			{
				HardCurrency.text = UI_Topbar.UserAccountGold.ToString();
			}
		}


		public Text PlayerLevelText;

		/// <summary>
		/// Deactivating before activating makes the effect object go through activation again even
		/// while it is still active from an earlier change.
		/// </summary>
		private void ShowCreditsChangedEffect(bool creditsAdded)
		{
			if( creditsAdded )
			{
				// add effect
				FXGainedCredits.gameObject.SetActive (false);
				FXGainedCredits.gameObject.SetActive (true);
			}
			else 
			{	
				// remove effect 
				FXLostCredits.gameObject.SetActive (false);
				FXLostCredits.gameObject.SetActive (true);
			}
		}
		
		private void ShowGoldChangedEffect(bool goldAdded)
		{
			if( goldAdded )
			{
				// add effect
				FXGainedGold.gameObject.SetActive (false);
				FXGainedGold.gameObject.SetActive (true);
			}
			else 
			{	
				// remove effect 
				FXLostGold.gameObject.SetActive (false);
				FXLostGold.gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Null results change nothing. An offer with 5 seconds or less left is treated as no
		/// offer, so the buttons are unhighlighted and the counter is hidden.
		/// </summary>
		private void RefreshTimedOffers(TimedOfferRefreshResults results)
		{
			if (results == null)
				return;

			if (results.IsShopOfferAvailable && results.ShortestShopOfferDurationSeconds > 5)
			{
				HighlightShopButtons();
				ShowTimedOfferDuration(results.ShortestShopOfferDurationSeconds);
			}
			else
			{
				UnhighlightShopButtons();
				TimedOfferDurationCounter.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The countdown is shown only while the shop reports its offer visible; otherwise only the
		/// timer is stored, and ShopSpecialOffer starts the counter from it later.
		/// </summary>
		private void ShowTimedOfferDuration(int durationSeconds)
		{
			m_SpecialOfferEnabled = true;
			m_SpecialOfferTimer = durationSeconds;
			if (m_isShopTimedOfferActive)
			{
				TimedOfferDurationCounter.gameObject.SetActive (true);
				TimedOfferDurationCounter.StartCountdown (Mathf.FloorToInt (durationSeconds));
			}				
		}		
		
		private void HighlightShopButtons()
		{
			HappyButton currencyButton = CurrencyButton.GetComponent<HappyButton>();
			HappyButton goldButton = GoldButton.GetComponent<HappyButton>();

			currencyButton.Highlight(true);
			goldButton.Highlight(true);
		}

		private void UnhighlightShopButtons()
		{
			HappyButton currencyButton = CurrencyButton.GetComponent<HappyButton>();
			HappyButton goldButton = GoldButton.GetComponent<HappyButton>();

			currencyButton.Unhighlight();
			goldButton.Unhighlight();
		}

		/// <summary>
		/// Whenever the shop offer turns visible, the counter restarts from the time left on the
		/// timer, floored to whole seconds.
		/// </summary>
		private void ShopSpecialOffer(HideShopSpecialOfferMsg msg)
		{
			Feedback.Log("UITopbar_Fraction", "Topbar Offer visibility: " + msg.IsVisible);
			m_isShopTimedOfferActive = msg.IsVisible;
			if (m_isShopTimedOfferActive)
			{
				TimedOfferDurationCounter.gameObject.SetActive(true);
				TimedOfferDurationCounter.StartCountdown(Mathf.FloorToInt(m_SpecialOfferTimer));
			}
		}

        /// <summary>
        /// The race cost is the base cost adjusted by the current car's weight class armor
        /// influence and floored. For example, an adjusted 17.6 becomes 17, so health 100 is shown
        /// dropping to 83. The race state is requested only after the damage animation calls back.
        /// </summary>
        private void EnteringRace(EnterRaceMessage msg)
        {
            float armor_health_influence = BalanceDataProvider.WeightclassBalanceData[UserAccount.CurrentCar.WeightClass.ToString()].ArmorHealthInfluence;
            float baseRaceCost = UserAccount.SelectedRaceData.RaceCost;
            float raceCost = Mathf.FloorToInt(UserAccount.CurrentCar.RaceCostAfterArmor(baseRaceCost, armor_health_influence));

            float playerHealthAfterRace = UI_Topbar.PlayerUpdatedHealth - raceCost;

            StopUpdatingHealthWhileEnteringRace = true;

            HealthBarHandler.ShowDamageAndDoAction(UI_Topbar.PlayerUpdatedHealth, playerHealthAfterRace, (x) =>
                MessageHub.Publish(new GotoGSMState<GameStateId>(this, GameStateId.Race, false, true)));
        }

        private HappyMessageSubscriptionToken CarmaTutorialButtonLocksToken;

        /// <summary>
        /// Locking disables the whole top bar, while unlocking re-enables only the back button.
        /// </summary>
        private void HandleCarmaTutorialButtonLocks(CarmaTutorialButtonLocksMessage msg)
        {
            if (msg.LockButtons)
                UI_Topbar.DisableTopBar();
            else
                UI_Topbar.SetBackButtonEnabled(true);
        }

		#endregion
	}
}   
