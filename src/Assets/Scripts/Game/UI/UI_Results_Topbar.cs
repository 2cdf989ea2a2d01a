/*
 * Drives the results-screen top bar. On Start it shows currency as it was before this result's
 * rewards, sets up either the health bar or, in multiplayer, the ticket panel, and fills the XP
 * bar and level. Callers then pass a starting Currency and a change to ShowCurrencyChange or
 * ShowTextCurrencyChange. Each affected label counts from start to start + change over half a
 * second, then is corrected to the account's real balance. Most properties forward to UserAccount,
 * so they read live values each time. Start reads the injected UserAccount and the serialized
 * UI_Result, so both must be available by then.
 */
using System.Collections;
using Foundation;
using Happy.Sound;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UI_Results_Topbar : MonoBehaviour
	{
		[SerializeField] Text SoftCurrencyText;
		[SerializeField] Text HardCurrencyText;
		[SerializeField] Animator TopBarAnimator;
		[SerializeField] ParticleSystem FXGainedCredits;
		[SerializeField] ParticleSystem FXGainedGold;
		[SerializeField] ParticleSystem FXLostCredits;
		[SerializeField] ParticleSystem FXLostGold;
		[SerializeField] HappyDuochromeImage XPBar;
		[SerializeField] Text PlayerLevelText;
		[SerializeField] UIHealthBarHandler HealthBarHandler;
		[SerializeField] GameObject TicketPanel;
		[SerializeField] GameObject TicketHeader;
		[SerializeField] Text TicketText;
		[SerializeField] GameObject ConditionHeader;
		[SerializeField] UI_Result UI_Result;

		[Inject] UserAccount UserAccount;
		[Inject] IBalanceDataProvider BalanceData;

		public float XpToNextLevel
		{
			get { return UserAccount.ExperienceData.ExperienceToNextLevel; }
		}

		public float CurrentXP
		{
			get { return UserAccount.ExperienceData.Experience; }
		}

		public int PlayerLevel
		{
			get { return UserAccount.ExperienceData.Level; }
		}

		public int SoftCurrency
		{
			get { return UserAccount.Currency.SoftCurrency; }
		}

		public int HardCurrency
		{
			get { return UserAccount.Currency.HardCurrency; }
		}

		public float PlayerHealth
		{
			get { return UserAccount.PlayerHealth.CurrentHealth; }
		}

		public float PlayerUpdatedHealth
		{
			get { return UserAccount.PlayerHealth.UpdatedCurrentHealth; }
		}

		public CarConfig PlayerCurrentCar
		{
			get { return UserAccount.CurrentCar; }
		}

		public float PlayerFullHealth
		{
			get { return UserAccount.PlayerHealth.FullHealth; }
		}

		public float PlayerOverdrivelHealth
		{
			get { return UserAccount.PlayerHealth.OverdriveHealth; }
		}

		public bool PlayerHasLowHealth
		{
			get { return UserAccount.PlayerHealth.HasLowHealth; }
		}

		public bool PlayerHasOverdrive
		{
			get { return UserAccount.PlayerHealth.HasOverdrive; }
		}

		public bool PlayerHasNormalHealth
		{
			get { return UserAccount.PlayerHealth.HasNormalHealth; }
		}

		public bool PlayerGainedOverdrive
		{
			get { return UserAccount.PlayerHealth.GainedOverdrive; }
		}

		public bool PlayerHealthChangedToNormal
		{
			get { return UserAccount.PlayerHealth.HealthChangedToNormal; }
		}

		public bool PlayerDroppedToLowHealth
		{
			get { return UserAccount.PlayerHealth.DroppedToLowHealth; }
		}

		public float PlayerHealthBeforeRace
		{
			get { return UserAccount.CurrentHealthBeforeRace; }
		}

		public bool CarReceivedDamage
		{
			// True only when health after the race is strictly below health before it; equal
			// values count as no damage.
			get { return PlayerHealthBeforeRace > PlayerUpdatedHealth; }
		}

		/// <summary>
		/// Displayed starting balances: account totals minus this result's rewards and any boss
		/// currency, set in SetInitialValues.
		/// </summary>
		public int startSoftCurrency;
		public int startHardCurrency;

		public void TransitionIn()
		{
			TopBarAnimator.SetBool("In", true);
		}

		private void Start()
		{
			// Gain and loss effects start hidden; ShowCreditsChangedEffect and
			// ShowGoldChangedEffect activate them later.
			FXGainedCredits.gameObject.SetActive(false);
			FXGainedGold.gameObject.SetActive(false);
			FXLostCredits.gameObject.SetActive(false);
			FXLostGold.gameObject.SetActive(false);

			SetInitialValues();
		}

		private void SetInitialValues()
		{
			// Subtracting the reward already credited to the account gives the pre-reward figure
			// the count-up starts from, e.g. 1200 soft with a 200 cash reward shows 1000.
			startSoftCurrency = SoftCurrency - UI_Result.TotalCashReward;
			SoftCurrencyText.text = startSoftCurrency.ToString();

			startHardCurrency = HardCurrency - UI_Result.TotalGoldReward;
			HardCurrencyText.text = startHardCurrency.ToString();

			BossRewardData bossReward = UI_Result.BossRewards;
			if(bossReward != null && bossReward.Currency != null)
			{
				startSoftCurrency -= bossReward.Currency.SoftCurrency;
				startHardCurrency -= bossReward.Currency.HardCurrency;

				// The account itself is also lowered by the boss reward, so SoftCurrency and
				// HardCurrency read afterwards exclude it, including in
				// CheckForCorrectTargetValue.
				UserAccount.Currency.SoftCurrency -= bossReward.Currency.SoftCurrency;
				UserAccount.Currency.HardCurrency -= bossReward.Currency.HardCurrency;
			}

			SoftCurrencyText.text = startSoftCurrency.ToString();
			HardCurrencyText.text = startHardCurrency.ToString();

			SetupHealthBar();
			UpdatePlayerExperience();
		}

		private void SetupHealthBar()
		{
			float fullHealth = PlayerFullHealth;
			float damagedHealth = PlayerOverdrivelHealth;

			// Multiplayer hides the condition header and health bar and shows the ticket counter
			// instead.
			if(UserAccount.IsInMultiplayer)
			{
				SwitchToMultiplayer();
			}
			else
			{
				HealthBarHandler.Setup(PlayerHealth, fullHealth, 25f, damagedHealth);
			}
		}

		private void SwitchToMultiplayer()
		{
			ConditionHeader.SetActive(false);
			HealthBarHandler.gameObject.SetActive(false);

			TicketHeader.SetActive(true);
			TicketPanel.SetActive(true);

			// Shows one ticket fewer than the account holds, over the balance maximum; e.g. 5 held
			// with a maximum of 10 gives "4/10".
			TicketText.text = (UserAccount.MultiplayerTickets.Amount - 1) + "/" + BalanceData.MultiplayerBalanceData.MaxTickets;
		}

		private void UpdatePlayerExperience()
		{
			float xpToNextLvl = XpToNextLevel;
			float xp = CurrentXP;

			// Fill is the plain ratio of current XP to the XP needed for the next level, e.g. 30
			// of 120 gives 0.25.
			XPBar.fillAmount = xp / xpToNextLvl;
			PlayerLevelText.text = PlayerLevel.ToString();
		}

		/// <summary>
		/// Soft and hard changes are handled independently. A zero change skips both the effect and
		/// the count for that currency, and the sign of the change picks the gained or lost effect.
		/// </summary>
		public void ShowCurrencyChange(Currency startCurrency, Currency currencyChange, bool triggerChangeMsg)
		{
			if(currencyChange.SoftCurrency != 0)
			{
				ShowCreditsChangedEffect(currencyChange.SoftCurrency > 0);
				SetupAndPlayCountAnimation(startCurrency.SoftCurrency, currencyChange.SoftCurrency, SoftCurrencyText, CurrencyId.SoftCurrency, triggerChangeMsg);
			}

			if(currencyChange.HardCurrency != 0)
			{
				ShowGoldChangedEffect(currencyChange.HardCurrency > 0);
				SetupAndPlayCountAnimation(startCurrency.HardCurrency, currencyChange.HardCurrency, HardCurrencyText, CurrencyId.HardCurrency, triggerChangeMsg);
			}
		}

		/// <summary>
		/// Text-only variant with no particle effects. Because of the else-if, only the soft change
		/// animates when both changes are non-zero.
		/// </summary>
		public void ShowTextCurrencyChange(Currency startCurrency, Currency currencyChange, bool triggerChangeMsg)
		{
			if(currencyChange.SoftCurrency != 0)
			{
				SetupAndPlayCountAnimation(startCurrency.SoftCurrency, currencyChange.SoftCurrency, SoftCurrencyText, CurrencyId.SoftCurrency, triggerChangeMsg);
			}
			else if(currencyChange.HardCurrency != 0)
			{
				SetupAndPlayCountAnimation(startCurrency.HardCurrency, currencyChange.HardCurrency, HardCurrencyText, CurrencyId.HardCurrency, triggerChangeMsg);
			}
		}

		private void SetupAndPlayCountAnimation(int startValue, int currencyChangeValue, Text targetText, CurrencyId currId, bool triggerChangeMsg)
		{
			// Target is start plus change, e.g. 1000 + 250 = 1250.
			var _targetValue = startValue + currencyChangeValue;

			Task.StartCoroutineAsTask(ShowCurrencyCounting(targetText, startValue, _targetValue), string.Empty).ContinueWith((x) =>
				{
					// Runs after the counting coroutine ends: it checks the label against the live
					// balance, then asks the result screen for its change message if one was
					// requested.
					CheckForCorrectTargetValue(_targetValue, currId);

					if(triggerChangeMsg)
					{
						UI_Result.TriggerChangeMsg();
					}
				}
			);
		}

		/// <summary>
		/// If the value the animation stopped at differs from the account's current balance, the
		/// label is overwritten with that balance; a match leaves the animated text as it is.
		/// </summary>
		private void CheckForCorrectTargetValue(int reachedValue, CurrencyId currId)
		{
			if(currId == CurrencyId.SoftCurrency)
			{
				if(reachedValue != SoftCurrency)
				{
					SoftCurrencyText.text = SoftCurrency.ToString();
				}
			}
			else
			{
				if(reachedValue != HardCurrency)
				{
					HardCurrencyText.text = HardCurrency.ToString();
				}
			}
		}

		private void ShowCreditsChangedEffect(bool creditsAdded)
		{
			if(creditsAdded)
			{
				// Switching the object off before on makes the activation happen again even when
				// the effect is still active from an earlier change.
				FXGainedCredits.gameObject.SetActive(false);
				FXGainedCredits.gameObject.SetActive(true);
			}
			else
			{
				FXLostCredits.gameObject.SetActive(false);
				FXLostCredits.gameObject.SetActive(true);
			}
		}

		private void ShowGoldChangedEffect(bool goldAdded)
		{
			if(goldAdded)
			{
				FXGainedGold.gameObject.SetActive(false);
				FXGainedGold.gameObject.SetActive(true);
			}
			else
			{
				FXLostGold.gameObject.SetActive(false);
				FXLostGold.gameObject.SetActive(true);
			}
		}

		private IEnumerator ShowCurrencyCounting(Text targetCurrency, int startValue, int goalValue)
		{
			// Counts over a fixed 0.5 s of frame time, rounding the lerp each frame. E.g. 100 to
			// 150 at 0.25 s is progress 0.5 and shows 125; a negative change counts down the same
			// way.
			float duration = 0.5f;
			int currentValue = startValue;

			for(float timer = 0f; timer < duration; timer += Time.deltaTime)
			{
				float progress = timer / duration;
				currentValue = Mathf.RoundToInt(Mathf.Lerp(startValue, goalValue, progress));

				targetCurrency.text = currentValue.ToString();
				yield return null;
			}

			// The loop exits before progress reaches 1, so the goal value is written explicitly.
			targetCurrency.text = goalValue.ToString();
		}
	}
}
