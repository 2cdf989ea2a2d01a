/*
 * Drives the arena screen where the player picks an opponent and starts a race. It hooks into the
 * arena controller's events and the messenger hub when enabled, and unhooks when disabled or
 * destroyed. When ladder data arrives, UpdateUI fills one panel per opponent plus the player's
 * panel, and stores one race ID per opponent in panel order. RaceAgainstOpponent records the
 * chosen index, and CrashPressed later reads that index to start the race, warn once about a very
 * hard opponent, or offer tickets when none are left. Popups record which button was pressed in a
 * captured local, and their close callbacks act on it.
 */
namespace Crashers {
    using Foundation;
    using Happy;
    using Happy.Facebook;
    using Happy.Localization;
    using Happy.Messages;
    using Happy.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Crashers.GameStates.Menu;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Zenject;

    /// <summary>
    /// The UI controller class for the Fraction screen.
    /// </summary>
    public class UIArena_Fraction : MonoBehaviour {
		// This is a constant postfix added to the asset ID of an opponent
		// Each add set has an ID followed by '_S'
		const string ASSETID_POSTFIX = "_S";

		/// <summary>
		/// Arena controller that supplies tickets, the timer, car config, race IDs and rewards, and
		/// the popups this screen opens.
		/// </summary>
		[SerializeField] UI_Arena UI_Arena = null;

		public GameObject LoadingIndicator;

		[SerializeField] LocalizedText Subtitle = null;

		[SerializeField] private UI_IconBar TrophyBar = null;
		[SerializeField] private Animator RewardCrateAnimator = null;
		[SerializeField] private HappyText TxtTickets = null;
		[SerializeField] private HappyText TxtTimer = null;
        [SerializeField] private HappyImage ImgTimer = null;
        [SerializeField] private UI_ArenaListElement[] OpponentListElements = null;

        [Inject] IBalanceDataProvider BalanceDataProvider;
        [Inject] ILocalizationService LocalizationService;


		[SerializeField] private UI_ArenaOpponentPanel[] OpponentPanels = null;
		[SerializeField] private UI_ArenaOpponentPanel PlayerPanel = null;

		[SerializeField] private HappyButton CrashButton = null;
		[SerializeField] private HappyText GoldText = null;

		/// <summary>
		/// Filled by UpdateUI in the same order as OpponentPanels and Opponents, so RaceIds[i] is
		/// the race for panel i and is read by CrashPressed with the selected index.
		/// </summary>
		private List<string> RaceIds = new List<string>();
		/// <summary>
		/// A value of -1 means no opponent is selected, and CrashPressed returns early in that
		/// case.
		/// </summary>
		private int opponentIndex = -1;

        /// <summary>
        /// Set when the very-hard warning is first shown and never cleared here, so the warning
        /// appears at most once per component instance.
        /// </summary>
        bool beenWarned = false;
		/// <summary>
		/// Copied from the latest ladder message and read when the trophy bar fills.
		/// </summary>
		bool RewardCrateAvailable = false;

        [Inject] IHappyMessengerHub HappyMessengerHub;
        [Inject] UserAccount UserAccount;
        [Inject] IPopupSystem PopupSystem;
        [Inject] IUnlockSystem<UnlockId> UnlockSystem;
        [Inject] FacebookService FacebookService;
        [Inject] public Crashers.PowerUps.PowerUpFactory PowerUpFactory;
        HappyMessageSubscriptionToken ArenaLoadingStateChangedToken;
        HappyMessageSubscriptionToken EquippedUpdateSubscription;

		/// <summary>
		/// Stays null until the first ladder message, so UpdateDifficulties, CrashPressed and
		/// ShowPUPBankPopup depend on UpdateUI having run first.
		/// </summary>
		List<OpponentData> Opponents;

		private void OnEnable() {
			ConnectEvents();
			TrophyBar.Setup();
			// Preselects index 2 on every enable; if there are fewer than three panels, none is
			// highlighted but opponentIndex still becomes 2.
			RaceAgainstOpponent(2);
		}

		private void ConnectEvents() {
			this.UI_Arena.OnUserAccountRefreshed += UpdateTicketsUI;
			this.UI_Arena.OnReceivedMultiplayerData += UpdateUI;
			this.UI_Arena.OnCrateCollected += UpdateAfterCrateCollect;

			TrophyBar.OnBarFull += PlayRewardCrateAnimation;

            // The tokens are kept so DisconnectEvents can unsubscribe exactly these handlers.
            ArenaLoadingStateChangedToken = HappyMessengerHub.Subscribe<ArenaLoadingStateChangedMsg>(HandleArenaLoadingStateChanged);
            EquippedUpdateSubscription = HappyMessengerHub.Subscribe<SetEquipPowerMsg>(UpdateDifficulties);
        }

        /// <summary>
        /// Runs when equipped power-ups change. It triggers a car update, recomputes each panel's
        /// difficulty against the current car config, and shows the player's total impact force
        /// including power-ups. It needs Opponents to hold at least as many entries as there are
        /// panels.
        /// </summary>
        void UpdateDifficulties(SetEquipPowerMsg obj) {
            UserAccount.TriggerCurrentCarUpdate();
            for (int i = 0; i < OpponentPanels.Length; i++) {
                var difficulty = Opponents[i].GetDifficulty(UI_Arena.CurrentCarConfig);
                OpponentPanels[i].UpdateDifficulty(difficulty, UI_Arena.GetDifficultyLocaId(difficulty), (int)Opponents[i].ImpactForceMAX);
            }
            PlayerPanel.UpdateDifficulty(OpponentDifficulty.Normal, string.Empty, UI_Arena.CurrentCarConfig.CalculateTotalImpactForceFromCarConfig(PowerUpFactory));
        }

		private void OnDisable() {
			DisconnectEvents();
		}

		/// <summary>
		/// A destroy that follows a disable runs DisconnectEvents a second time.
		/// </summary>
		private void OnDestroy() {
			DisconnectEvents();
		}

		void DisconnectEvents() {
			this.UI_Arena.OnUserAccountRefreshed -= UpdateTicketsUI;
			this.UI_Arena.OnReceivedMultiplayerData -= UpdateUI;
			this.UI_Arena.OnCrateCollected -= UpdateAfterCrateCollect;

			TrophyBar.OnBarFull -= PlayRewardCrateAnimation;

            HappyMessengerHub.Unsubscribe<ArenaLoadingStateChangedMsg>(ArenaLoadingStateChangedToken);
            HappyMessengerHub.Unsubscribe<SetEquipPowerMsg>(EquippedUpdateSubscription);
        }

        /// <summary>
        /// The indicator stays visible while loading is unfinished; the intro animation and sounds
        /// start only once loading finishes.
        /// </summary>
        void HandleArenaLoadingStateChanged(ArenaLoadingStateChangedMsg msg) {
            SetLoadingIndicationState(!msg.LoadingFinished);

            if (msg.LoadingFinished) {
                this.UI_Arena.MainAnimator.SetBool("In", true);
                this.UI_Arena.PlayUIIntroSounds();
            }
        }

        /// <summary>
        /// Once the crate is collected, the animation stops and the trophy bar drops back to zero.
        /// </summary>
        void UpdateAfterCrateCollect() {
            StopRewardCrateAnimation();
            TrophyBar.UpdateIcons(0);
        }

		/// <summary>
		/// The refill timer text is refreshed every frame, even while it is hidden by
		/// UpdateTicketsUI.
		/// </summary>
		void Update() {
			TxtTimer.text = this.UI_Arena.GetTimerTime();
		}

        void UpdateUI(GetMultiplayerLadderDataMsg.Success msg) {
            UpdateTicketsUI();

            UpdateGoldReward();

            RewardCrateAvailable = msg.MysteryCrateAvailable;

            TrophyBar.UpdateIcons(msg.LadderProgress);

            // Copies the opponent list so later popups and difficulty updates keep using this
            // snapshot.
            Opponents = new List<OpponentData>(msg.Opponents);
            CarConfig lCC = UI_Arena.CurrentCarConfig;
            RaceIds.Clear();
            for (int i = 0; i < OpponentPanels.Length; i++) {
                // The label difficulty uses the full car config, which includes power-ups.
                var difficulty = Opponents[i].GetDifficulty(lCC);
                // The race ID and reward use the impact force after upgrades but before power-ups,
                // so equipping a power-up can change the shown difficulty but not the race or its
                // reward.
                var difficultyFromImpactForce = Opponents[i].GetDifficulty(lCC.ImpactForceAfterUpgradesBeforePowerups);
                var raceID = UI_Arena.GetRaceId(lCC.WeightClass, difficultyFromImpactForce);

                int rewards = UI_Arena.GetRewardsForRace(raceID);

                OpponentPanels[i].UpdateUI(
                    msg.Opponents[i].FacebookUser,
                    msg.Opponents[i].AssetId + ASSETID_POSTFIX,
                    msg.Opponents[i].Name,
                    difficulty,
                    UI_Arena.GetDifficultyLocaId(difficulty),
                    rewards,
                    Opponents[i].CarId,
                    (int)Opponents[i].ImpactForceMAX,
                    this
                );

                RaceIds.Add(raceID);
            }

            // The player panel always shows Normal difficulty, no difficulty text, and -1 as the
            // reward.
            PlayerPanel.UpdateUI(
                FacebookService.CurrentUser,
                UserAccount.CurrentCar.AssetId + ASSETID_POSTFIX,
                UserAccount.PlayerName,
                OpponentDifficulty.Normal,
                string.Empty,
                -1,
                UserAccount.CurrentCar.CarId,
                lCC.CalculateTotalImpactForceFromCarConfig(PowerUpFactory),
                this
            );

        }

        /// <summary>
        /// Looks up the drop table by the name of the selected weight class and shows the Min of
        /// its coin entry. If several coin entries exist, the last one wins; if there are none, the
        /// text shows 0. For example, a single coin entry with Min 50 produces "50 " followed by
        /// the localized gold word.
        /// </summary>
        void UpdateGoldReward() {
            MultiplayerDropTable lDT = BalanceDataProvider.MPDropTables[UserAccount.CurrentlySelectedWeightClass.ToString()];
            int gold = 0;
            for (int i = 0; i < lDT.Entries.Count; i++) {
                if (lDT.Entries[i].Name == DropTableEntryType.Coin.ToString()) {
                    gold = lDT.Entries[i].Min;
                }
            }
            GoldText.text = gold + " " + LocalizationService.GetLocalizedText("UI_GOLD");
        }

		void UpdateTicketsUI() {
			TxtTickets.text = this.UI_Arena.ArenaTicketAmount.ToString();
			// The timer and its icon appear only while tickets are below the maximum.
			if (this.UI_Arena.ArenaTicketAmount >= this.UI_Arena.MaxArenaTickets) {
				TxtTimer.gameObject.SetActive(false);
                ImgTimer.gameObject.SetActive(false);
            } else {
				TxtTimer.gameObject.SetActive(true);
                ImgTimer.gameObject.SetActive(true);
            }
		}

		/// <summary>
		/// Called when the trophy bar fills. The share popup opens only if a crate is available,
		/// and the animator flag follows availability, so a full bar without a crate leaves the
		/// crate animation off.
		/// </summary>
		private void PlayRewardCrateAnimation() {
			if (RewardCrateAvailable) {
				this.UI_Arena.ShowSharePopup();
			}
			RewardCrateAnimator.SetBool("In", RewardCrateAvailable);
		}

		public void ShowCrateContent() {
			this.UI_Arena.CreateRewardCratePopup();
		}

		private void StopRewardCrateAnimation() {
			RewardCrateAnimator.SetBool("In", false);
		}

		public void ShowBuyTicketsPopup() {
			this.UI_Arena.CreateBuyTicketsPopup();
		}

		/// <summary>
		/// Negative ids are ignored. Only the matching panel is selected, and the button is enabled
		/// and highlighted only if it was not already interactable.
		/// </summary>
		public void RaceAgainstOpponent(int id) {
            if (id >= 0) {
                opponentIndex = id;
                for (int i = 0; i < OpponentPanels.Length; i++) {
                    OpponentPanels[i].Select(i == id);
                }
                if (!CrashButton.IsInteractable()) {
                    CrashButton.EnableButton();
                    CrashButton.animator.SetTrigger("Highlighted");
                }
            }
		}

		/// <summary>
		/// With no selection it does nothing. With no tickets it opens the ticket purchase popup.
		/// Otherwise it either shows the one-time warning for a very hard opponent or starts the
		/// selected race.
		/// </summary>
		public void CrashPressed() {
            int lIdx = opponentIndex;

            if (lIdx < 0) { return; }
            if (UI_Arena.ArenaTicketAmount > 0) {
                OpponentDifficulty lOppDif = Opponents[lIdx].GetDifficulty(UI_Arena.CurrentCarConfig);
                PopupInfo popupInfo;
                if ((lOppDif == OpponentDifficulty.VeryHard) && (!beenWarned)) {
                    // Looks for an equipped power-up under category key "C1"; if one is found, the
                    // popup's first button is disabled.
                    bool alreadyOwnsBoostPowerup = UserAccount.EquippedPowerups.Keys.Any(Category => Category == "C1");
                    beenWarned = true;
                    popupInfo = PopupSystem.GetPredefinedPopupInfo("NoWay");
                    // Captured by both lambdas: the button handlers write it, and the close
                    // callback reads it after the popup closes. Button 2 leaves it at -1, so
                    // closing does nothing further.
                    int _buttonClicked = -1;
                    PopupSystem.ShowPopup(popupInfo, MenuStateId.Arena, (UIPopupBase popup) =>
                    {
                        UIPopupNoWay myPopup = popup as UIPopupNoWay;

                        if(alreadyOwnsBoostPowerup) myPopup.Buttons[0].interactable = false;

                        myPopup.Buttons[0].onClick.AddListener(() =>
                        {
                            _buttonClicked = 0;
                            myPopup.Close();
                            UI_Arena.AllowInput();
                            UI_Arena.Unpause();
                        });
                        myPopup.Buttons[1].onClick.AddListener(() =>
                        {
                            _buttonClicked = 1;
                            myPopup.Close();
                            UI_Arena.AllowInput();
                            UI_Arena.Unpause();
                        });
                        myPopup.Buttons[2].onClick.AddListener(() =>
                        {
                            myPopup.Close();
                            UI_Arena.AllowInput();
                            UI_Arena.Unpause();
                        });
                    }, () =>
                    {
                        // Button 0 adds power-ups through the top bar if one exists, and button 1
                        // switches to the upgrade screen.
                        switch(_buttonClicked)
                         {
                            case 0:
                                if (UI_Topbar.current != null)
                                {
                                    UI_Topbar.current.AddPups(0);
                                }
                                break;
                            case 1:
                                GoToUpgrades();
                                break;
                            default:
                                break;
                         }
                    });
                    beenWarned = true;
                } else {
                   
                    // This is reached only when no warning was shown, so after a warning the
                    // player must press again to race.
                    UI_Arena.SelectRace(lIdx, RaceIds[lIdx]);
                    // The chosen index is also stored on the account.
                    UserAccount.mpOpponentIndex = lIdx;
                }
			} else {
				ShowBuyTicketsPopup();
			}
		}

        public void GoToDarkWeb() {
            TaskManager.StartRoutine(Co_ChangeState_Darkweb(), string.Empty);
        }

        /// <summary>
        /// Publishes a switch to the dark web menu state. If DarkwebIntroDone is unlocked, it waits
        /// for the switch to succeed and then preselects the Powerups page.
        /// </summary>
        IEnumerator Co_ChangeState_Darkweb() {
            yield return null;  // Wait a frame to allow executing scripts to return.
            var msg = new GotoGSMState<MenuStateId>(this, MenuStateId.DarkWeb, LoadingScreenId.Default);
            HappyMessengerHub.Publish(msg);
            if (!UnlockSystem.IsLocked(UnlockId.DarkwebIntroDone)) {
                yield return msg.WaitForSuccess();
                HappyMessengerHub.Publish(new PreSelectDarkWebPageMessage(this, DarkWebPages.Powerups));
            }

        }

        public void GoToUpgrades() {
            TaskManager.StartRoutine(Co_ChangeState_Upgrade(), string.Empty);
        }

        /// <summary>
        /// Publishes a switch to the hideout upgrade state one frame later, after the calling
        /// scripts return.
        /// </summary>
        IEnumerator Co_ChangeState_Upgrade() {
            yield return null;  // Wait a frame to allow executing scripts to return.
            var upmsg = new GotoGSMState<HideoutStateId>(this, HideoutStateId.Upgrade, LoadingScreenId.Default);
            HappyMessengerHub.Publish(upmsg);
        }
        public void SetLoadingIndicationState(bool state) {
            LoadingIndicator.SetActive(state);
        }

        /// <summary>
        /// Passes the currently selected opponent to the power-up bank popup, so it needs loaded
        /// data and a valid opponentIndex. On close, button 0 adds power-ups through the top bar;
        /// button 1 and any other close do nothing.
        /// </summary>
        public void ShowPUPBankPopup() {
            int _buttonClicked = -1;
            PopupSystem.ShowPopup("PUPBank", (popup) => {
                var puppopup = popup as UIPopupPUPBank;
                puppopup.SetActualOpponent(Opponents[opponentIndex]);
                puppopup.Buttons[0].onClick.AddListener(() => {
                    _buttonClicked = 0;
                });
                puppopup.Buttons[1].onClick.AddListener(() => {
                    _buttonClicked = 1;
                });
            }, () => {
                switch (_buttonClicked) {
                    case 0:
                        if (UI_Topbar.current != null) {
                            UI_Topbar.current.AddPups(0);
                        }
                        break;
                    case 1:
                        break;
                    default:
                        break;
                }
            });
        }
	}
}
