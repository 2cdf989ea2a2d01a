/*
 * Backs the arena screen: it exposes the current car's ladder, ticket and naming values to the UI
 * through its Fraction members, and sends server requests for race selection, account refresh and
 * crate collection. Show caches the ladder thresholds and subscribes to ladder-data replies, whose
 * opponents feed later race selection; Hide removes that subscription. Server requests run as
 * GSUtils coroutines with success and failure callbacks, and their results surface as popups,
 * state-change messages or the three events. Popup chains share two flags: one turns a failed
 * ticket purchase into a missing-gold popup, and one keeps only one account refresh in flight.
 */
using Happy.Facebook;
using Happy.UI;
using System.Collections;
using UnityEngine;
using Zenject;
using Crashers;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Happy.Messages;
using Happy.Localization;
using Foundation;
using System.Linq;
using Crashers.GameStates;
using Crashers.GameStates.Menu;

namespace Crashers
{
	public class UI_Arena : UIScreen
	{
		private const string MULTIPLAYER_LOCATION_ID = "MultiplayerLocation";
		private const string LOG_TAG = "UI_Arena";

		[Inject]
		private IHappyMessengerHub MessageHub;
		[Inject]
		private UserAccount UserAccount;
		[Inject]
		private IBalanceDataProvider BalanceDataProvider;
		[Inject]
		private GameSparksUtil GSUtils;
		[Inject]
		private IPopupSystem PopupSystem;
		[Inject]
		private IAudioController AudioController;
		[Inject]
		private FacebookService FacebookService;
		[Inject]
		private ILocalizationService LocalizationService;

		/// <summary>
		/// Filled from each ladder-data reply. SelectRace indexes it by button id, so a button id
		/// must be a valid position in the latest opponent list.
		/// </summary>
		List<OpponentData> AvailableOpponents = new List<OpponentData>();

		private HappyMessageSubscriptionToken GetMultiplayerDataSuccessToken;

		/// <summary>
		/// True while an account refresh request is outstanding. GetTimerTime sets it and both
		/// request callbacks clear it.
		/// </summary>
		private bool UserAccountUpToDate = false;
		/// <summary>
		/// Set by the buy-tickets popup's not-enough-money event and consumed when that popup
		/// closes.
		/// </summary>
		private bool WaitingToShowNotEnoughMoney = false;

		/// <summary>
		/// Ladder place thresholds, in the dictionary's value order, captured at each Show.
		/// </summary>
		int[] _sliderTags;

		#region Events

		/// <summary>
		/// Each backing delegate starts as an empty lambda, so it can be invoked without a null
		/// check when nobody has subscribed.
		/// </summary>
		Action<GetMultiplayerLadderDataMsg.Success> _onReceivedMultiplayerData = (GetMultiplayerLadderDataMsg.Success data) => { };
		public event System.Action<GetMultiplayerLadderDataMsg.Success> OnReceivedMultiplayerData
		{
			add { _onReceivedMultiplayerData += value; }
			remove { _onReceivedMultiplayerData -= value; }
		}

		Action _onUserAccountRefreshed = () => { };
		public event System.Action OnUserAccountRefreshed
		{
			add { _onUserAccountRefreshed += value; }
			remove { _onUserAccountRefreshed -= value; }
		}

		Action _onCrateCollected = () => { };
		public event System.Action OnCrateCollected
		{
			add { _onCrateCollected += value; }
			remove { _onCrateCollected -= value; }
		}

		#endregion

		[FractionProperty]
		public CarConfig CurrentCarConfig
		{
			get
			{
				return UserAccount.CurrentCar;
			}
		}

		[FractionProperty]
		public int[] SliderTags
		{
			get
			{
				return _sliderTags;
			}
		}

		[FractionProperty]
		public int MaxSliderProgress
		{
			get
			{
				// Looked up by the name of the current car's weight class, as are the arena names
				// below.
				return BalanceDataProvider.MultiplayerBalanceData.LadderLengths[CurrentCarConfig.WeightClass.ToString()];
			}
		}

		[FractionProperty]
		public string ArenaSubtitleLocaId
		{
			get
			{
				return BalanceDataProvider.MultiplayerBalanceData.ArenaNames[CurrentCarConfig.WeightClass.ToString()];
			}
		}

		[FractionProperty]
		public int ArenaTicketAmount
		{
			get
			{
				return UserAccount.MultiplayerTickets.Amount;
			}
		}

		[FractionProperty]
		public int MaxArenaTickets
		{
			get
			{
				return BalanceDataProvider.MultiplayerBalanceData.MaxTickets;
			}
		}

		public override void Show()
		{
			// Thresholds are re-read on every Show, and ladder replies go to SetupArenaUI until
			// Hide.
			_sliderTags = BalanceDataProvider.MultiplayerBalanceData.LadderPlaceThresholds.Values.ToArray();

			GetMultiplayerDataSuccessToken = MessageHub.Subscribe<GetMultiplayerLadderDataMsg.Success>(SetupArenaUI);
		}


		public void PlayUIIntroSounds()
		{
			Task.StartCoroutineAsTask(Co_IntroAnimationSounds(), string.Empty);
		}

		/// <summary>
		/// Plays the window slide at 0.5 s, then three element slides at 0.7 s, 0.825 s and 0.95 s,
		/// each with a 0.7 argument.
		/// </summary>
		IEnumerator Co_IntroAnimationSounds()
		{
			float waitBeforeShowTime = 0.5f;
			float waitForTopPanelTime = 0.2f;
			float waitBetweenSlideIns = 0.125f;

			yield return new WaitForSeconds(waitBeforeShowTime);
			AudioController.Play(AudioItems.UI_Window_Slide_In);


			yield return new WaitForSeconds(waitForTopPanelTime);
			AudioController.Play(AudioItems.UI_Element_Slide, null, 0.7f);
			yield return new WaitForSeconds(waitBetweenSlideIns);
			AudioController.Play(AudioItems.UI_Element_Slide, null, 0.7f);
			yield return new WaitForSeconds(waitBetweenSlideIns);
			AudioController.Play(AudioItems.UI_Element_Slide, null, 0.7f);
		}


		/// <summary>
		/// Stores the reply's opponents for SelectRace, then forwards the whole reply to
		/// OnReceivedMultiplayerData subscribers.
		/// </summary>
		void SetupArenaUI(GetMultiplayerLadderDataMsg.Success msg)
		{
			AvailableOpponents = msg.Opponents;

			_onReceivedMultiplayerData(msg);
		}

		/// <summary>
		/// Unsubscribes before hiding, so replies that arrive later no longer replace the opponent
		/// list.
		/// </summary>
		public override Task Hide()
		{
			MessageHub.Unsubscribe<GetMultiplayerLadderDataMsg.Success>(GetMultiplayerDataSuccessToken);
			GetMultiplayerDataSuccessToken = null;

			return base.Hide();
		}

		[FractionFunction]
		public int GetRewardsForRace(string raceId)
		{
			var race = BalanceDataProvider.RaceBalanceData[raceId];
			return race.Rewards.Find(x => x.Name == "SoftCurrency").Min;
		}

		[FractionFunction]
		public string GetRaceId(WeightClass weightclass, OpponentDifficulty opponentDifficulty)
		{
			// Joins the enum value names, so weight class X and difficulty Y give the id X_MPY.
			return weightclass.ToString() + "_MP" + opponentDifficulty.ToString();
		}

		[FractionFunction]
		public string GetDifficultyLocaId(OpponentDifficulty difficulty)
		{
			return BalanceDataProvider.MultiplayerBalanceData.DifficultyDescriptions[difficulty.ToString()];
		}

		#region Select Race

		[FractionFunction]
		public void SelectRace(int btnId, string raceId)
		{
			// The opponent comes from the latest ladder reply by button id, and that index is
			// stored on the account before the request is sent.
			SelectRaceMsg selectRaceMsg = new SelectRaceMsg(this, MULTIPLAYER_LOCATION_ID, UserAccount.CurrentZoneId, raceId, btnId, AvailableOpponents[btnId]);
			UserAccount.SelectedMultiplayerOpponentIndex = btnId;

			TaskManager.StartRoutine(GSUtils.Co_PublishMessageAndAwaitResponse<SelectRaceMsg, SelectRaceMsg.Success, SelectRaceMsg.Failure>(
				selectRaceMsg,
				HandleSuccess,
				HandleFailure
			));

			// Disables the first HappyButton under each screen element, so no second race can be
			// picked while the request is pending. Only HandleFailure enables them again; on
			// success they stay off as the screen moves to the Race state.
			foreach (var element in ScreenElements)
			{
				var btn = element.Element.gameObject.GetComponentInChildren<HappyButton>();
				if (btn != null)
				{
					btn.enabled = false;
				}
			}
		}

		private void HandleFailure(SelectRaceMsg.Failure msg)
		{
			Happy.Feedback_.Feedback.Error(LOG_TAG, "Failed to select multiplayer race!");

			foreach (var element in ScreenElements)
			{
				var btn = element.Element.gameObject.GetComponentInChildren<HappyButton>();
				if (btn != null)
				{
					btn.enabled = true;
				}
			}
		}

		private void HandleSuccess(SelectRaceMsg.Success msg)
		{
			ZoneMapState.PreSelectedRaceLocation = null;
			MessageHub.Publish(new GotoGSMState<GameStateId>(this, GameStateId.Race, false, true));
		}
		#endregion

		[FractionFunction]
		public string GetTimerTime()
		{
			// Returns hh:mm:ss until the next ticket when the gain date is not -1 and still in the
			// future; otherwise it returns 00:00:00. Once the date has passed, the first call
			// starts one account refresh, and later calls skip it until that request completes
			// either way.
			if (UserAccount.MultiplayerTickets != null && UserAccount.MultiplayerTickets.NewTicketGainDate != -1)
			{
				if (UserAccount.MultiplayerTickets.NewTicketGainDate > TimeProvider.UnixTimeUTC)
				{
					DateTime newTicketGainedDate = TimeProvider.UnixToDateTime(UserAccount.MultiplayerTickets.NewTicketGainDate);
					TimeSpan remainingTime = newTicketGainedDate.Subtract(DateTime.UtcNow);

					// Only the Hours, Minutes and Seconds components are formatted, so 26 h 5 min
					// remaining shows as 02:05:00.
					return String.Format("{0}:{1}:{2}",
						remainingTime.Hours.ToString("00"),
						remainingTime.Minutes.ToString("00"),
						remainingTime.Seconds.ToString("00")
					);
				}
				else if (!UserAccountUpToDate)
				{
					UserAccountUpToDate = true;
					RefreshUserAccount();
				}
			}

			return "00:00:00";
		}

		private void RefreshUserAccount()
		{
			// Both callbacks clear the in-flight flag; only success raises OnUserAccountRefreshed.
			TaskManager.StartRoutine(GSUtils.Co_PublishMessageAndAwaitResponse<RequestAccountDetailsMsg, RequestAccountDetailsMsg.Success, RequestAccountDetailsMsg.Failure>(
				new RequestAccountDetailsMsg(this),
				(RequestAccountDetailsMsg.Success success) =>
				{
					_onUserAccountRefreshed();
					UserAccountUpToDate = false;
				},
				(RequestAccountDetailsMsg.Failure failure) =>
				{
					UserAccountUpToDate = false;
				}
				)
			);
		}

		[FractionFunction]
		public void CreateBuyTicketsPopup()
		{
			// Show popup an when done, innitiate the not enough Money popup.
			PopupSystem.ShowPopup<GameStateId>(
				"BuyArenaTicketPopup",
				GameStateId.Menu,
				(UIPopupBase popup) =>
				{
					// The handler only sets a flag, so the follow-up popup waits for this popup's
					// close callback.
					var p = popup as UIPopup_Arena_BuyTickets;
					p.OnNotEnoughMoneyError += SetNotEnoughMoneyFlag;
				},
				delegate
				{
					// Clearing the flag here means the next buy-tickets popup starts without it.
					if (WaitingToShowNotEnoughMoney)
					{
						WaitingToShowNotEnoughMoney = false;
						StartCoroutine(Co_CreateNotEnoughMoneyPopup());
					}
				}
			);

		}

		public IEnumerator Co_CreateNotEnoughMoneyPopup()
		{
			// Waits one frame, so the missing-gold popup opens after the current close callback
			// has returned.
			yield return null;
			CreateNotEnoughMoneyPopup();
		}

		public void CreateNotEnoughMoneyPopup()
		{
			PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
			popupInfo.TitleId = "UI_MissingGold_Title";
			popupInfo.MessageId = "UI_MissingGold_Msg";

			// Records which button closed the popup. The close callback acts only on Option1,
			// which sets the shop to the gold category and moves to the Shop menu state; Option2
			// or any other close does nothing more.
			int _optionSelected = -1;
			PopupSystem.ShowPopup<MenuStateId>(
			popupInfo,
			MenuStateId.Arena,
			(UIPopupBase popup) =>
			{
				UIPopupButtonText myPopup = popup as UIPopupButtonText;

				myPopup.Buttons[(int)PopupOptions.Option1].onClick.AddListener(() =>
				{
					_optionSelected = (int)PopupOptions.Option1;
					myPopup.Close();
				});

				myPopup.Buttons[(int)PopupOptions.Option2].onClick.AddListener(() =>
				{
					_optionSelected = (int)PopupOptions.Option2;
					myPopup.Close();
				});
			},
			delegate
			{
				if (_optionSelected == (int)PopupOptions.Option1)
				{
					UserAccount.ShopCategoryToJumpTo = ShopCategories.Gold;
					MessageHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true, false));
				}
			}
			);
		}

		public void SetNotEnoughMoneyFlag()
		{
			WaitingToShowNotEnoughMoney = true;
		}

		#region Crate Handling


		[FractionFunction]
		public void CreateRewardCratePopup()
		{
			SendGSEventCollectCrate();
		}

		private void SendGSEventCollectCrate()
		{
			// Requests crate collection for the current car's weight class. Success shows the
			// reward popup; failure shows a generic server error popup.
			TaskManager.StartRoutine(GSUtils.Co_PublishMessageAndAwaitResponse<CollectMysteryCrateMsg, CollectMysteryCrateMsg.Success, CollectMysteryCrateMsg.Failure>(
				new CollectMysteryCrateMsg(this, CurrentCarConfig.WeightClass.ToString()),
				(CollectMysteryCrateMsg.Success success) =>
				{
					HandleCollectCrateSuccess(success);
				},
				(CollectMysteryCrateMsg.Failure failure) =>
				{
					HandlleCollectCrateFailure();
				}
				)
			);
		}

		void HandleCollectCrateSuccess(CollectMysteryCrateMsg.Success successMsg)
		{
			var xpCollected = successMsg.XPCollected;
			var rewardData = successMsg.RewardData;
			SetupAndShowCratePopup(xpCollected, rewardData);
		}

		private void SetupAndShowCratePopup(int xpCollected, RewardData rewardData)
		{
			// Create a popup to display the rdwards.
			PopupInfo cratePopupInfo = PopupSystem.GetPredefinedPopupInfo("CrateRewardPopup");

			// Trigger coin covers.
			PopupSystem.ShowPopup<MenuStateId>(cratePopupInfo, MenuStateId.Arena,
				(UIPopupBase popup) =>
				{
					SetupCrateRewardPopup(popup, rewardData);
				},
				delegate
				{
					ShowCurrencyChange(rewardData != null ? rewardData.Currency : null, triggerChangeMsg: true);
				}
			);
		}

		private void ShowCurrencyChange(Currency rewardedCurrency, bool triggerChangeMsg)
		{
			// Does nothing for a null reward. The previous totals are the account's current totals
			// minus the reward: 1500 soft with a 200 reward gives a previous 1300, which the
			// message carries alongside the reward.
			if (rewardedCurrency == null)
			{
				return;
			}


			// Trigger coin covers.
			Currency previousCurrency = new Currency(
											UserAccount.Currency.SoftCurrency - rewardedCurrency.SoftCurrency,
											UserAccount.Currency.HardCurrency - rewardedCurrency.HardCurrency);

			MessageHub.Publish(new PlayerCurrencyChangedMsg(this, previousCurrency, rewardedCurrency, triggerChangeMsg));
		}

		private void SetupCrateRewardPopup(UIPopupBase popup, RewardData rewardData)
		{
			// Fills the popup only when reward data exists, but both buttons are wired either way.
			// Option1 closes the popup, which leads on to the currency change; Option2 raises
			// OnCrateCollected and leaves the popup open.
			var cratePopup = popup as UIPopup_CrateRewards;

			if (rewardData != null)
			{
				cratePopup.Setup(rewardData, GetCrateImg(), GetCurrencyImg(rewardData.Currency.SoftCurrency));
			}


			cratePopup.Buttons[(int)PopupOptions.Option1].onClick.AddListener(() =>
			{
				cratePopup.Close();
			});

			cratePopup.Buttons[(int)PopupOptions.Option2].onClick.AddListener(() =>
			{
				_onCrateCollected();
			});
		}

		#endregion

		#region Share

		public void ShowSharePopup()
		{
			var popupInfo = PopupSystem.GetPredefinedPopupInfo("ShareMPLadderWin");
			// Has no setup callback; closing the share popup starts crate collection.
			PopupSystem.ShowPopup<GameStateId>(popupInfo, GameStateId.Menu, null, CreateRewardCratePopup);
		}

		#endregion

		private string GetCurrencyImg(int p)
		{
			return "Credits_1_ImgId";
		}

		private string GetCrateImg()
		{
			return "Crate_1_ImgId";
		}

		private string GetXPAmpuntAsText(int xpCollected)
		{
			return xpCollected.ToString() + " Experience";
		}

		private string GetCurrencyAsText(Currency currencyCollected)
		{
			var amount = currencyCollected.SoftCurrency.ToString();
			return amount + " Cash";
		}

		/// <summary>
		/// Keeps materials with a positive amount and joins them as amount plus localized name,
		/// with commas between entries but none after the last, as in "3 X, 5 Y".
		/// </summary>
		private string GetMaterialsAsText(Dictionary<string, MaterialData> matsCollected)
		{
			var mats = new List<MaterialData>();

			foreach (var key in matsCollected.Keys)
			{
				if (matsCollected[key].Amount > 0)
				{
					mats.Add(matsCollected[key]);
				}

			}

			string value = "";
			if (mats.Count > 1)
			{
				for (int i = 0; i < mats.Count - 1; i++)
				{
					value = value + mats[i].Amount + " " + GetMaterialNameFromLocaliztaion(mats[i].LocaId) + ", ";
				}
			}

			var lastMats = mats.Count - 1;
			value = value + mats[lastMats].Amount + " " + GetMaterialNameFromLocaliztaion(mats[lastMats].LocaId);

			return value;
		}

		string GetMaterialNameFromLocaliztaion(string materialLocaId)
		{
			return LocalizationService.GetLocalizedText(materialLocaId);
		}

		private void HandlleCollectCrateFailure()
		{
			// Shows a generic error with a single OK button; the request is not retried.
			PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("GenericError");
			popupInfo.MessageId = "SERVER_ERROR_MESSAGE";
			popupInfo.PopupButtonTextIds = new List<string>() { "UI_OK" };

			// Show Failure popup
			PopupSystem.ShowPopup<MenuStateId>(popupInfo, MenuStateId.Arena);
		}

	}
}
