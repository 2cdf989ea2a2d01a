/*
 * Holds per-race track state shared by the track controller and its listeners: spawn poses,
 * countdown timing, both cars, the steam-launcher value and crash results. Most methods just
 * update a field and raise the matching event. The events default to empty delegates, so they can
 * be raised without null checks. Some values are derived on read. The power-up launcher is
 * resolved once from the account's equipped power-ups, and crash values pull in the cars' current
 * impact forces. Cars and crash values must be assigned before the members that read them are
 * used.
 */
using UnityEngine;
using System;
using Zenject;

namespace Crashers
{
	public class TrackModel
	{
		[Inject]
		private UserAccount UserAccount;

		private DynamicCrashValues _dynamicCrashValues;
		private bool CrashComplete;
		private float _steamLauncherValue;
		private PowerupLauncher powerUpLauncher = PowerupLauncher.NotSet;

		public class Factory : Factory<TrackModel> { }

		public TrackModel(InteractableModel.Factory interactableModelFactory)
		{
			SteamLauncherBalanceData = new SteamLauncherBalanceData();
			ActionMomentHandlerModel = new ActionMomentHandlerModel();
			InteractableModel = interactableModelFactory.Create();

			// When an action moment is removed, its achieved timing is re-raised through
			// OnActionMomentTriggered.
			ActionMomentHandlerModel.OnActionMomentRemoved += ActionMomentHandlerModel_OnActionMomentRemoved;

			// Holds one duration per traffic light, which SetNextCountDown consumes in order.
			InitalCountDownForEachLight = new float[] { 1.0f, 1.0f, 1.0f, 0.0f };
			CrashComplete = false;
		}

		public Vector3 TrackCenter { get; set; }
		public Vector3 PlayerStartPos { get; set; }
		public Vector3 EnemyStartPos { get; set; }
		public Vector3 TriggerCrashStatePos { get; set; }
		public Quaternion EnemyStartRotation { get; set; }
		public Quaternion PlayerStartRotation { get; set; }
		public Vector3 CarPornFXOffset { get; set; }
		public float[] InitalCountDownForEachLight { get; set; }
		public int CurrentLightCountdownIndex { get; private set; }
		public float CountDown { get; set; }
		public GearShiftTiming CurrentActionMomentTiming { get; set; }
		public SteamLauncherTiming SteamLauncherTiming { get; set; }

		private void ActionMomentHandlerModel_OnActionMomentRemoved(ActionMoment removed, ActionMoment next)
		{
			OnActionMomentTriggered(removed.AchievedTiming);
		}

		public void LaunchSteamLauncher(SteamLauncherTiming timing)
		{
			OnSteamLauncherLaunched(timing);
		}

		public event Action<RaceStateId> OnRaceStateChanged = delegate { };

		public PowerupLauncher PowerupLauncher
		{
			get
			{
				// NotSet marks the value as not yet computed. After the first read it holds None
				// or a launcher and is cached from then on.
				if(powerUpLauncher == PowerupLauncher.NotSet)
				{
					powerUpLauncher = PowerupLauncher.None;
					
					// Later matches overwrite earlier ones, so if both power-ups are equipped,
					// whichever is enumerated last decides.
					foreach (string equippedPowerup in UserAccount.EquippedPowerups.Values)
					{
						switch (equippedPowerup)
						{
							case "EezeeShift":
								powerUpLauncher = PowerupLauncher.LaunchImprovement;
								break;
							case "FullAuto":
								powerUpLauncher = PowerupLauncher.LaunchPerfectAuto;
								break;
						}
					}
				}

				return powerUpLauncher;
			}
		}

		public event Action<SteamLauncherTiming> OnSteamLauncherLaunched = delegate { };
		public event Action<SteamLauncherTiming> OnSteamLauncherTimingChanged = delegate { };

		public RaceStateId CurrentRaceState { get; private set; }

		public bool CarPornWasSkipped { get; set; }

		public DynamicCrashValues DynamicCrashValues
		{
			get
			{
				// Each read refreshes both impact forces from the cars, so the values reflect the
				// current totals. SetupDynamicCrashValues and both cars must be set first.
				_dynamicCrashValues.PlayerImpactForce = PlayerCar.Model.ImpactForceTotal;
				_dynamicCrashValues.EnemyImpactForce = EnemyCar.Model.ImpactForceTotal;

				return _dynamicCrashValues;
			}
		}

		public int CrashIntensity
		{
			get { return DynamicCrashValues.CrashIntensity; }
		}

		public bool IsFirstTutorialRace
		{
			get { return PlayerCar.CarProvider.GetCarIdOfRole(CarProvider.CarRole.Player) == "Tutorial_Car"; }
		}

		public CarController PlayerCarController
		{
			get { return PlayerCar.Controller; }
		}

		public event Action OnNextTrafficLightSwitchedOff = delegate { };

		public event Action OnCountDownComplete = delegate { };

		public event Action<GearShiftTiming> OnActionMomentTriggered = delegate { };

		public event Action<bool, int> OnInitialCrashFinished = delegate { };

		public event Action OnCrashResult = delegate { };

		public event Action OnCrashCompleted = delegate { };

		public void SetNextCountDown()
		{
			// Adds the current light's duration, then advances the index. With the default array,
			// four calls add 1 + 1 + 1 + 0 = 3 to CountDown.
			CountDown += InitalCountDownForEachLight[CurrentLightCountdownIndex++];
			OnNextTrafficLightSwitchedOff();
		}

		public void CountDownComplete()
		{
			OnCountDownComplete();
		}

		public void CalculateWinner()
		{
			// Only the player's force is rounded, so 9.6 against 10 rounds to 10 and the player
			// wins. The draw branch is reached when the rounded value falls short but the raw
			// value does not, e.g. 10.4 against 10.2.
			if (Mathf.Round(PlayerCar.Model.ImpactForceTotal) >= EnemyCar.Model.ImpactForceTotal)
			{
				PlayerCar.Model.IsWinner = true;
				Happy.Feedback_.Feedback.Log("TrackModel", "Player is winner!");
			}
			else if (PlayerCar.Model.ImpactForceTotal < EnemyCar.Model.ImpactForceTotal)
			{
				EnemyCar.Model.IsWinner = true;
				Happy.Feedback_.Feedback.Log("TrackModel", "Enemy is winner!");
			}
			else
			{
				Happy.Feedback_.Feedback.Log("TrackModel", "Draw!");
			}
		}

		public void InitialCrashFinished()
		{
			// The winner is decided before the event is raised, so listeners see IsWinner already
			// set.
			CalculateWinner();
			OnInitialCrashFinished(PlayerCar.Model.IsWinner, CrashIntensity);
		}

		public void ShowCrashResult()
		{
			OnCrashResult();
		}

		public void CrashCompleted()
		{
			// The flag makes the completion event fire at most once per model, even if
			// CrashCompleted is called repeatedly.
			if (!CrashComplete)
			{
				OnCrashCompleted();
				CrashComplete = true;
			}
		}

		public Car PlayerCar { get; set; }
		public Car EnemyCar { get; set; }

		public SteamLauncherBalanceData SteamLauncherBalanceData { get; set; }
		public ActionMomentHandlerModel ActionMomentHandlerModel { get; set; }

		public float SteamLauncherValue
		{
			// The setter caps values above 1 and the getter clamps to 0..1, so a stored negative
			// value reads as 0.
			get { return Mathf.Clamp01(_steamLauncherValue); }
			set
			{
				_steamLauncherValue = value;

				if (_steamLauncherValue > 1.0f)
				{
					_steamLauncherValue = 1.0f;
				}
			}
		}

		public InteractableModel InteractableModel { get; set; }
		public bool SwitchFirstTrafficLightOnCountDownStart { get; set; }

		public void SetupDynamicCrashValues(WeightClass weightClass, WeightclassBalanceData data)
		{
			// Both forces start at zero and are overwritten from the cars on every
			// DynamicCrashValues read.
			_dynamicCrashValues = new DynamicCrashValues(0.0f, 0.0f, weightClass, data);
		}

		public void RaceStateChanged(RaceStateId newState)
		{
			// The state is stored before the event is raised, so handlers that read
			// CurrentRaceState see the new value.
			CurrentRaceState = newState;
			OnRaceStateChanged(newState);
		}
	}
}
