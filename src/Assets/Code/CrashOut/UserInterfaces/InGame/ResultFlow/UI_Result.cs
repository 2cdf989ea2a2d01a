/*
 * Drives the post-race result screen. It reads the last race result, the current car and the
 * selected race data from UserAccount and exposes them as bindable properties for rewards, impact
 * forces, names and whether a replay is allowed. After injection it subscribes to the messenger
 * hub, and a DynamicRaceDataReleasedMsg raises OnShowResult. OnDestroy unsubscribes the same
 * tokens. Show pushes the win, crash-size and material flags into animator parameters and raises
 * OnUIVisible when the animator finishes "Show". The navigation functions set IsRaceRestart, then
 * publish GotoGSMState messages, some of which carry an override stack.
 */
using System;
using UnityEngine;
using Happy.Feedback_;
using Happy.UI;
using Foundation;
using UnityEngine.UI;
using Happy.Popups;
using Happy.Core;
using Happy.Sound;
using Happy.Popups.PopupImplementations;
using System.Linq;
using Happy.Messages;
using Happy.Localization;
using Happy.Analytics;
using System.Collections.Generic;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// Pairs a car string with a Currency. BossRewards returns the instance stored on the last race
	/// result.
	/// </summary>
	public class BossRewardData
	{
		public string Car;
		public Currency Currency;
	}

	public class UI_Result : UIScreen
	{

		#region Members

		[Inject] private IGameStateMachine<GameStates.GameStateId> GSM;
		[Inject] private UserAccount UserAccount;
		[Inject] private IHappyMessengerHub MessageHub;
		[Inject] private IUnlockSystem<UnlockId> UnlockSystem;
		[Inject] private IBalanceDataProvider BalanceDataProvider;
		[Inject] private IEveryplayHandler EveryplayHandler;
		[Inject] private ILocalizationService LocalizationService;

		/// <summary>
		/// Holds the DynamicRaceDataReleasedMsg subscription so DisconnectEvents can remove it.
		/// </summary>
		private HappyMessageSubscriptionToken FinishedReleasingRaceDataToken;

		public Sprite EveryplayThumbnail
		{
			get
			{
				return EveryplayHandler.GetThumbnail();
			}
		}

		public bool EveryplayAvailable
		{
			get
			{
				// Unlike the race screen, this also requires the player's Everyplay option to be
				// switched on.
				return EveryplayHandler.IsSupported && EveryplayHandler.AllowEveryplayService && UserAccount.OptionsSettings.Everyplay;
			}
		}

		#region UI_Events
		public Action OnShowResult = () => { };

		[FractionEvent]
		public event Action OnUIVisible = () => { };

		/// <summary>
		/// Defaults to a no-op, so invoking it with no listeners does nothing.
		/// </summary>
		public Action<Currency, Currency, bool> OnPlayerCurrencyChange = (Currency currencyStart, Currency currencyChange, bool triggerMsg) => { };
		#endregion

		#region UserAccountData
		public bool Won
		{
			get
			{
				return UserAccount.LastRaceResult.PlayerIsWinner;
			}
		}

		public bool MaterialAwarded
		{
			get
			{
				bool materialWon = UserAccount.LastRaceResult.VictoryBonus.RewardMaterials.Count > 0;
				bool materialSponsorWon = UserAccount.LastRaceResult.SponsorBonus.RewardMaterials.Count > 0;
				// True when either the victory bonus or the sponsor bonus holds at least one
				// material.
				return materialWon ? true : materialSponsorWon;
			}
		}

		public int CrashIntensity
		{
			get
			{
				// Stored intensity plus one. This value feeds the animator's "Crashsize", so a
				// stored 0 becomes 1.
				return UserAccount.LastCrashIntensity + 1;
			}
		}

		public int PlayerImpactForce
		{
			get
			{
				// Mathf.RoundToInt rounds halves to the even neighbour: 2.5 becomes 2 and 3.5
				// becomes 4.
				return Mathf.RoundToInt(UserAccount.LastRaceResult.PlayerImpactForce);
			}
		}

		public int OpponentImpactForce
		{
			get
			{
				return Mathf.RoundToInt(UserAccount.LastRaceResult.EnemyImpactForce);
			}
		}



		public string PlayerCarImage
		{
			get
			{
				// The large image name is the asset id plus "_L", so asset "Truck" gives
				// "Truck_L".
				return UserAccount.CurrentCar.AssetId + "_L";
			}
		}

		public string OpponentCarImage
		{
			get
			{
				return UserAccount.SelectedRaceData.Opponent.CarConfig.AssetId + "_L";
			}
		}

		public string PlayerName
		{
			get
			{
				return UserAccount.PlayerName;
			}
		}

		public string OpponentName
		{
			get
			{
				// A multiplayer opponent's name comes from the opponent account. Otherwise the
				// pilot id is used as a localization key.
				if (IsMultiplayerRace)
				{
					return GetMultiplayerOpponentName;
				}
				var PilotId = UserAccount.SelectedRaceData.Opponent.PilotId;
				return LocalizationService.GetLocalizedText(PilotId);
			}
		}

		public string GetMultiplayerOpponentName
		{
			get
			{
				// Uses the linked Facebook first name when there is one, and falls back to the
				// opponent's Name.
				if(UserAccount.CurrentMultiplayerOpponnent.FacebookUser != null)
				{ 
					return UserAccount.CurrentMultiplayerOpponnent.FacebookUser.FirstName;
				}
				return UserAccount.CurrentMultiplayerOpponnent.Name;
			}
		}

		public bool CashSponsorAvailable
		{
			get
			{
				return SponsorCurrencyBonus > 0;
			}
		}

		public bool PerfectRunBonusAvailable
		{
			get
			{
				return PerfectRunBonus > 0;
			}
		}

		public bool MaterialUpgradeSponsorAvailable
		{
			get
			{
				// Always false. As a result, MaterialAmountSponsorAvailable depends only on the
				// sponsor material amount, and GetAwardedUpgradedMaterial returns null.
				return false;
			}
		}
		public bool MaterialAmountSponsorAvailable
		{
			get
			{
				return (GetSponsorExtraMaterialAmount() > 0) && !MaterialUpgradeSponsorAvailable;
			}
		}
		public bool RaceIsShareWorthy
		{
			get
			{
				return BalanceDataProvider.RaceBalanceData[UserAccount.LastRaceResult.RaceId].ShareWorthy;
			}
		}


		public int VictoryCashBonus
		{
			get
			{
				return UserAccount.LastRaceResult.VictoryBonus.Currency.SoftCurrency;
			}
		}

		public int VictoryGoldBonus
		{
			get
			{
				return UserAccount.LastRaceResult.VictoryBonus.Currency.HardCurrency;
			}
		}

		public int PedCashBonus
		{
			get
			{
				return UserAccount.LastRaceResult.PedBonus.Currency.SoftCurrency;
			}
		}

		public int ActionMomentCashBonus
		{
			get
			{
				return UserAccount.LastRaceResult.GearShiftBonus.Currency.SoftCurrency;
			}
		}

		public int LaunchCashBonus
		{
			get
			{
				return UserAccount.LastRaceResult.LaunchBonus.Currency.SoftCurrency;
			}
		}

		public int ZoneOwnershipBonus
		{
			get
			{
				return UserAccount.LastRaceResult.ZoneBonus.Currency.SoftCurrency;
			}
		}

		public int SponsorCurrencyBonus
		{
			get
			{
				return UserAccount.LastRaceResult.SponsorBonus.Currency.SoftCurrency;
			}
		}

		public int PerfectRunBonus
		{
			get
			{
				return UserAccount.LastRaceResult.PerfectRunBonus.Currency.SoftCurrency;
			}
		}

		public List<CashReward> CashRewards
		{
			get
			{
				List<CashReward> rewards = new List<CashReward>();
				rewards.Add(new CashReward("Victory Bonus", VictoryCashBonus));
				rewards.Add(new CashReward("Splatter Bonus", PedCashBonus));
				rewards.Add(new CashReward("Perfect Bonus", ActionMomentCashBonus));
				rewards.Add(new CashReward("Launch Bonus", LaunchCashBonus));
				rewards.Add(new CashReward("Ownership Bonus", ZoneOwnershipBonus));
				rewards.Add(new CashReward("Perfect Run Bonus", PerfectRunBonus));
				// The sponsor entry is added only when it is positive, while the other six entries
				// are always added, even at zero. The list therefore has six or seven items.
				if (CashSponsorAvailable)
				{
					rewards.Add(new CashReward("Sponsor Bonus", SponsorCurrencyBonus));
				}
				return rewards;
			}
		}


		/// <summary>
		/// One line of the cash breakdown: a label and a soft-currency amount.
		/// </summary>
		public struct CashReward
		{
			public string RewardName;
			public int RewardAmount;

			public CashReward(string rewardName, int rewardAmount)
			{
				RewardName = rewardName;
				RewardAmount = rewardAmount;
			}
		}

		public int TotalCashReward
		{
			get
			{
				int currency = 0;
				// CashRewards builds a new list on every access, so this loop rebuilds it for each
				// Count check and each index. With victory 100, ped 20, everything else 0 and no
				// sponsor, the total is 120.
				for (int i = 0; i < CashRewards.Count; i++)
				{
					currency += CashRewards[i].RewardAmount;
				}
				return currency;
			}
		}

		public int TotalGoldReward
		{
			get
			{
				// Gold comes only from the victory bonus's hard currency.
				int currency = 0;
				currency += VictoryGoldBonus;
				return currency;
			}
		}

		public BossRewardData BossRewards
		{
			get
			{
				return UserAccount.LastRaceResult.BossRewardData;
			}
		}

		public bool CanReplay
		{
			get
			{
				// Health is checked first. If the player cannot afford the race cost after armor,
				// no location allows a replay.
				if (!EnoughHealthToReplay)
				{
					return false;
				}
				LocationData location = UserAccount.LastSelectedLocation;
				if (location == null)
				{
					return false;
				}

				// Campaign and Special races can be replayed only after a loss. Difficulty
				// locations can be replayed unless their id contains "Specific". Multiplayer and
				// any other type never can. For example, a lost Campaign race with enough health
				// returns true.
				switch (location.Type)
				{
					case LocationData.LocationType.Campaign:
						if (Won)
						{
							return false;
						}
						return true;
					case LocationData.LocationType.Special:
						if (Won)
						{
							return false;
						}
						return true;
					case LocationData.LocationType.Difficulty:
						if (location.Id.Contains("Specific"))
						{
							return false;
						}
						return true;
					case LocationData.LocationType.Multiplayer:
						return false;
					default:
						return false;
				}
			}
		}

		enum RaceType {Tutorial,NormalRace,MPRace}

		RaceType CurrentRaceType
		{
			get
			{
				// Multiplayer is checked first, so a multiplayer race counts as MPRace even while
				// the tutorial lock is still in place.
				if (IsMultiplayerRace)
				{
					return RaceType.MPRace;
				}
				if (IsTutorialRace)
				{
					return RaceType.Tutorial;
				}
				return RaceType.NormalRace;
			}
		}

		public bool IsTutorialRace
		{
			get
			{
				// The race counts as tutorial until the ThirdCrash unlock is granted.
				return !UnlockSystem.IsUnlocked(UnlockId.ThirdCrash);
			}
		}

		public bool IsMultiplayerRace
		{
			get
			{
				return UserAccount.IsInMultiplayer;
			}
		}

		public bool EnoughHealthToReplay
		{
			get
			{
				// The weight class name keys the balance data. Its armor influence and the race
				// cost go into RaceCostAfterArmor, and player health is then checked against the
				// result.
				float ArmorHealth = BalanceDataProvider.WeightclassBalanceData[UserAccount.CurrentCar.WeightClass.ToString()].ArmorHealthInfluence;
				float RaceCost = UserAccount.SelectedRaceData.RaceCost;
				return UserAccount.PlayerHealth.HasEnoughHealthToRace(UserAccount.CurrentCar.RaceCostAfterArmor(RaceCost, ArmorHealth));
			}
		}

		[FractionProperty]
		public bool CanAffordNewUpgrade
		{
			get
			{
				// True when at least one available upgrade costs no more soft currency than the
				// player holds. An equal cost counts.
				return UserAccount.CurrentCar.AvailableUpgrades.Values.Count(x => x.Cost.SoftCurrency <= UserAccount.Currency.SoftCurrency) > 0;
			}
		}

		public List<MaterialData> GetAllMaterialRewards()
		{
			List<MaterialData> list = new List<MaterialData>();
			if (MaterialAwarded)
			{
				if (UserAccount.LastRaceResult.VictoryBonus.RewardMaterials.Count > 0)
				{
					// Only the first victory material in key enumeration order is added, while
					// every sponsor entry is added. GetUniqueMaterialAmount counts all victory
					// entries, so the two can differ.
					string victoryMatKey = UserAccount.LastRaceResult.VictoryBonus.RewardMaterials.Keys.ToList()[0];
					list.Add(UserAccount.LastRaceResult.VictoryBonus.RewardMaterials[victoryMatKey]);
				}
			}
			// This count is zero unless MaterialAwarded holds, so the sponsor materials are added
			// only when some material exists.
			int materialSponsorExtraAmount = GetUniqueSponsorExtraMaterialAmount();
			if (materialSponsorExtraAmount > 0)
			{
				List<string> rewardKeys = UserAccount.LastRaceResult.SponsorBonus.RewardMaterials.Keys.ToList();
				foreach(string key in rewardKeys)
				{
					list.Add(UserAccount.LastRaceResult.SponsorBonus.RewardMaterials[key]);
				}
			}
			return list;
		}

		[FractionFunction]
		public MaterialData GetAwardedBaseMaterial()
		{
			if (MaterialAwarded)
			{
				if (UserAccount.LastRaceResult.VictoryBonus.RewardMaterials.Count > 0)
				{
					// Returns the first victory material in key enumeration order, or null when
					// the victory bonus has no materials.
					string materialKey = UserAccount.LastRaceResult.VictoryBonus.RewardMaterials.Keys.ToList()[0];
					return UserAccount.LastRaceResult.VictoryBonus.RewardMaterials[materialKey];
				}
			}

			return null;
		}

		[FractionFunction]
		public MaterialData GetAwardedUpgradedMaterial()
		{
			if (MaterialUpgradeSponsorAvailable)
			{
				string materialKey = UserAccount.LastRaceResult.SponsorBonus.RewardMaterials.Keys.ToList()[0];
				return UserAccount.LastRaceResult.SponsorBonus.RewardMaterials[materialKey];
			}
			return null;
		}

		[FractionFunction]
		public int GetAwardedMaterialAmount()
		{
			int amount = 0;
			if (MaterialAwarded)
			{
				// Adds up Amount across both dictionaries. Victory 3 plus sponsor 2 gives 5, and
				// the result is zero when neither has materials.
				foreach (var item in UserAccount.LastRaceResult.VictoryBonus.RewardMaterials)
				{
					amount += item.Value.Amount;
				}
				foreach (var item in UserAccount.LastRaceResult.SponsorBonus.RewardMaterials)
				{
					amount += item.Value.Amount;
				}
			}
			return amount;
		}

		[FractionFunction]
		public int GetSponsorExtraMaterialAmount()
		{
			int amount = 0;
			if (MaterialAwarded)
			{
				foreach (var item in UserAccount.LastRaceResult.SponsorBonus.RewardMaterials)
				{
					amount += item.Value.Amount;
				}
			}
			return amount;
		}

		/// <summary>
		/// Counts dictionary entries, not amounts. Two victory materials of 5 each plus one sponsor
		/// material of 3 give 3. The result feeds the animator's "MaterialCount".
		/// </summary>
		public int GetUniqueMaterialAmount()
		{
			int uniqueMaterialsAmount = 0;
			if (MaterialAwarded)
			{
				foreach (var item in UserAccount.LastRaceResult.VictoryBonus.RewardMaterials)
				{
					uniqueMaterialsAmount++;
				}
			}
			//sponsor bonus
			uniqueMaterialsAmount += GetUniqueSponsorExtraMaterialAmount();

			return uniqueMaterialsAmount;
		}

		public int GetUniqueSponsorExtraMaterialAmount()
		{
			int uniqueMaterialsAmount = 0;
			if (MaterialAwarded)
			{
				foreach (var item in UserAccount.LastRaceResult.SponsorBonus.RewardMaterials)
				{
					uniqueMaterialsAmount++;
				}
			}
			return uniqueMaterialsAmount;
		}

		[FractionFunction]
		public void ShareEveryplayVideo()
		{
			EveryplayHandler.StartSharingModal();
		}

		#endregion

		#region FractionFunctions

		[FractionFunction]
		public void RestartRace()
		{
			// The restart path sets the flag before requesting RestartGame, and every other exit
			// below clears it.
			UserAccount.IsRaceRestart = true;
			MessageHub.Publish(new GotoGSMState<GameStates.GameStateId>(this, GameStates.GameStateId.RestartGame, false, false));
		}

		[FractionFunction]
		public void GotoUpgradeScreen()
		{
			UserAccount.IsRaceRestart = false;
			// The override stack lists Overview and then Upgrade for this state change.
			var msg = new GotoGSMState<GameStates.Menu.HideoutStateId>(this, GameStates.Menu.HideoutStateId.Upgrade, UpgradeOverrideGSMStack);
			MessageHub.Publish(msg);
		}

		[FractionFunction]
		public void GotoZoneMap()
		{
			UserAccount.IsRaceRestart = false;
			var msg = new GotoGSMState<GameStates.Menu.MenuStateId>(this, GameStates.Menu.MenuStateId.ZoneMap, ZoneMapOverrideGSMStack);
			MessageHub.Publish(msg);
		}

		[FractionFunction]
		public void GoToHideout()
		{
			UserAccount.IsRaceRestart = false;
			// The trailing true is passed where the other calls pass an override stack.
			MessageHub.Publish(new GotoGSMState<GameStates.Menu.HideoutStateId>(this, GameStates.Menu.HideoutStateId.Overview, true));
		}

		private void GoToArena()
		{
			UserAccount.IsRaceRestart = false;
			var msg = new GotoGSMState<GameStates.Menu.MenuStateId>(this, GameStates.Menu.MenuStateId.Arena, MultiplayerOverrideGSMStack);
			MessageHub.Publish(msg);
		}

		[FractionFunction]
		public void ContinueFromRace()
		{
			// Tutorial races go to the hideout overview, multiplayer races go to the arena, and
			// normal races go to the zone map.
			switch (CurrentRaceType)
			{
				case RaceType.Tutorial:
					GoToHideout();
					break;
				case RaceType.MPRace:
					GoToArena();
					break;
				case RaceType.NormalRace:
					GotoZoneMap();
					break;
			}
		}

		#endregion

		#region GSM RestackList
		/// <summary>
		/// Each override property builds a new list on every access. ZoneMap gets only Overview,
		/// and the arena gets Overview followed by ZoneSelect.
		/// </summary>
		List<object> ZoneMapOverrideGSMStack
		{
			get
			{
				List<object> overrideStack = new List<object>();
				overrideStack.Add(GameStates.Menu.HideoutStateId.Overview);
				return overrideStack;
			}
		}

		List<object> UpgradeOverrideGSMStack
		{
			get
			{
				List<object> overrideStack = new List<object>();
				overrideStack.Add(GameStates.Menu.HideoutStateId.Overview);
				overrideStack.Add(GameStates.Menu.HideoutStateId.Upgrade);
				return overrideStack;
			}
		}

		List<object> MultiplayerOverrideGSMStack
		{
			get
			{
				List<object> overrideStack = new List<object>();
				overrideStack.Add(GameStates.Menu.HideoutStateId.Overview);
				overrideStack.Add(GameStates.Menu.ZonemapStateId.ZoneSelect);
				return overrideStack;
			}
		}
		#endregion

		#endregion

		#region Unity_Callbacks
		private void OnDestroy()
		{
			DisconnectEvents();
		}

		#endregion

		#region Message / Popup handling
		/// <summary>
		/// Zenject calls [PostInject] methods after injection, so MessageHub is already set when
		/// this subscribes.
		/// </summary>
		[PostInject]
		void ConnectEvents()
		{
			FinishedReleasingRaceDataToken = MessageHub.Subscribe<DynamicRaceDataReleasedMsg>(HandleDynamicRaceDataReleasedMsg);
			popupOpenToken = MessageHub.Subscribe<PopupOpenMessage>(handlePopupOpen);
			popupCloseToken = MessageHub.Subscribe<PopupClosedMessage>(handlePopupClose);
		}

		void ShowResults()
		{
			OnShowResult.Invoke();
		}

		void DisconnectEvents()
		{
			// Removes the three subscriptions taken in ConnectEvents.
			MessageHub.Unsubscribe<DynamicRaceDataReleasedMsg>(FinishedReleasingRaceDataToken);
			MessageHub.Unsubscribe<PopupOpenMessage>(popupOpenToken);
			MessageHub.Unsubscribe<PopupClosedMessage>(popupCloseToken);
		}

		private void HandleDynamicRaceDataReleasedMsg(DynamicRaceDataReleasedMsg obj)
		{
			ShowResults();
		}
		#endregion

		#region Public_Mehtods

		public override void Show()
		{
			// The continuation is registered before the animator parameters are set and before
			// base.Show, and it raises OnUIVisible once the animator reports that "Show" has
			// finished.
			MainAnimator.WaitForFinishableAction("Show").ContinueWith(
				(Task task) =>
				{
					OnUIVisible.Invoke();
				}
			);
			SetupAnimator();
			base.Show();
		}

		private void SetupAnimator()
		{
			// SponsorActive holds when either sponsor flag is true. Because the upgrade flag is
			// always false, it matches MaterialAmountSponsorAvailable.
			bool materialUpgradeSolution = MaterialUpgradeSponsorAvailable || MaterialAmountSponsorAvailable;

			MainAnimator.SetBool("Win", Won);
			MainAnimator.SetInteger("Crashsize", CrashIntensity);

			MainAnimator.SetBool("MaterialReward", MaterialAwarded);
			MainAnimator.SetBool("SponsorActive", materialUpgradeSolution);
			MainAnimator.SetBool("MaterialLevelUp", MaterialUpgradeSponsorAvailable);
			MainAnimator.SetBool("MaterialAmount", MaterialAmountSponsorAvailable);
			MainAnimator.SetBool("In", true);
			MainAnimator.SetInteger("MaterialCount", GetUniqueMaterialAmount ());
		}

		public void TriggerChangeMsg()
		{
			UserAccount.TriggerChangeMessage();
		}
		#endregion
	}
}
