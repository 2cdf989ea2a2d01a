/*
 * Relays the race to the HUD through one stored track model. Setup stores the track, re-raises its
 * events and the messenger hub's race messages as this screen's own events, and publishes button
 * input back through the hub. Setup must run before any property that reads Track. It drops the
 * old subscriptions before taking a new track, and OnDestroy drops them again. Instance points at
 * the screen that woke last, and only that screen clears it.
 */
using System;
using UnityEngine;
using Happy.Feedback_;
using Happy.Messages;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// The race HUD's screen (asset "UI_Ingame"): it passes the player's input (gas pedal, gear shift taps, lane swipes,
	/// skip) on as race messages and hands the state of the race (the track model, the impact force of both cars, the
	/// messages of the opponent AI) to its view half, UIIngame_Fraction.
	/// </summary>
	public class UI_Ingame : UIScreen
	{
		private const string LOG_TAG = "UI_Ingame";
		/// <summary>
		/// Amount that IncreaseAcceleration and DecreaseAcceleration add to or take from the player
		/// car's base acceleration per call.
		/// </summary>
		private const float ACCELERATION_STEP = 1f;

		/// <summary>
		/// Awake sets this for each new screen, so the screen that woke last wins.
		/// </summary>
		public static UI_Ingame Instance { get; private set; }

		// a loading screen with its own input is shown over the race
		public static bool InteractiveLoadingScreenVisible { get; set; }

		[Inject] private IHappyMessengerHub MessengerHub;
		[Inject] private UserAccount UserAccount;

		private TrackModel Track;
		/// <summary>
		/// Tokens are kept so that DisconnectEvents can unsubscribe exactly the handlers that
		/// ConnectEvents added.
		/// </summary>
		private HappyMessageSubscriptionToken ImpactForceBonusToken;
		private HappyMessageSubscriptionToken AIImpactForceBonusToken;
		private HappyMessageSubscriptionToken AIGearShiftTimingToken;
		private HappyMessageSubscriptionToken InteractableHitToken;

		// seconds left before the intro can be skipped
		public float timerToSkip;

		// seconds the count down waits after the first press of the steam launcher (the first race's tutorial)
		private float CountDownDelay;

		/// <summary>
		/// Each event starts with an empty delegate, so it can be raised without a null check even
		/// when nothing listens.
		/// </summary>
		public event Action OnSetup = delegate { };
		public event Action<RaceStateId> OnRaceStateChanged = delegate { };
		public event Action<SteamLauncherTiming> OnSteamLauncherLaunched = delegate { };
		public event Action OnNextTrafficLightSwitchedOff = delegate { };
		public event Action<GearShiftTiming> OnActionMomentTriggered = delegate { };
		public event Action<GearShiftTiming> OnAIActionMomentTriggered = delegate { };
		public event Action<float, ImpactForceSource> OnImpactForceBonus = delegate { };
		public event Action<float, ImpactForceSource> OnAIImpactForceBonus = delegate { };
		public event Action OnPedestrianHit = delegate { };
		public event Action<Vector3> OnPedestrianCashReward = delegate { };

		public bool TrackPresent
		{
			get { return Track != null; }
		}

		/// <summary>
		/// This property and the ones after it read Track, which stays null until Setup, so they
		/// throw if read earlier; TrackPresent tells whether they are usable.
		/// </summary>
		public RaceStateId RaceState
		{
			get { return Track.CurrentRaceState; }
		}

		public float SteamLauncherValue
		{
			get { return Track.SteamLauncherValue; }
		}

		public PowerupLauncher PowerupLauncher
		{
			get { return Track.PowerupLauncher; }
		}

		public GearShiftTiming ActionMomentTiming
		{
			get { return Track.CurrentActionMomentTiming; }
		}

		public bool HasNextActionMoment
		{
			get { return Track.ActionMomentHandlerModel.NextActionMoment != null; }
		}

		// from 0 just after a gear shift marker to 1 at the next one (the engine's revs)
		public float ActionMomentDistanceIndicator
		{
			get { return Track.PlayerCar.Model.EngineRPM; }
		}

		public float PlayerImpactForce
		{
			get { return Track.PlayerCar.Model.ImpactForceTotal; }
		}

		public float EnemyImpactForce
		{
			get { return Track.EnemyCar.Model.ImpactForceTotal; }
		}

		// the scale of the impact force bars: the larger of both cars' maximum
		public float MaxForce
		{
			// Example: maxima 80 and 120 give 120; when both are at or below 1, the floor of 1
			// keeps the bars' scale positive.
			get { return Mathf.Max(Mathf.Max(Track.PlayerCar.Model.ImpactForceMaxStatic, Track.EnemyCar.Model.ImpactForceMaxStatic), 1f); }
		}

		public OpponentData ActiveOpponent
		{
			get { return UserAccount.SelectedRaceData.Opponent; }
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			DisconnectEvents();
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void Update()
		{
			if (timerToSkip > 0f)
			{
				timerToSkip -= Time.deltaTime;
			}
		}

		public void Setup(TrackModel track)
		{
			// Unsubscribing first detaches the previous track, so a second Setup neither
			// double-subscribes nor leaves the old track calling into this screen.
			DisconnectEvents();
			Track = track;
			ConnectEvents();
			Feedback.Log(LOG_TAG, "Setup");
			// Listeners are told only after Track is set and wired, so they can read the track
			// properties at once.
			OnSetup();
		}

		private void ConnectEvents()
		{
			Track.OnRaceStateChanged += RaceStateChanged;
			Track.OnSteamLauncherLaunched += SteamLauncherLaunched;
			Track.OnNextTrafficLightSwitchedOff += NextTrafficLightSwitchedOff;
			Track.OnActionMomentTriggered += ActionMomentTriggered;

			ImpactForceBonusToken = MessengerHub.Subscribe<ImpactForceBonusMessage>(msg => OnImpactForceBonus(msg.Amount, msg.Source));
			AIImpactForceBonusToken = MessengerHub.Subscribe<AIImpactForceBonusMessage>(msg => OnAIImpactForceBonus(msg.Amount, msg.Source));
			AIGearShiftTimingToken = MessengerHub.Subscribe<AIGearShiftTimingMessage>(msg => OnAIActionMomentTriggered(msg.Timing));
			InteractableHitToken = MessengerHub.Subscribe<InteractableHitMessage>(InteractableHit);
		}

		private void DisconnectEvents()
		{
			// Without a track nothing was ever subscribed, which covers OnDestroy on a screen that
			// never got Setup.
			if (Track == null)
			{
				return;
			}
			Track.OnRaceStateChanged -= RaceStateChanged;
			Track.OnSteamLauncherLaunched -= SteamLauncherLaunched;
			Track.OnNextTrafficLightSwitchedOff -= NextTrafficLightSwitchedOff;
			Track.OnActionMomentTriggered -= ActionMomentTriggered;

			MessengerHub.Unsubscribe<ImpactForceBonusMessage>(ImpactForceBonusToken);
			MessengerHub.Unsubscribe<AIImpactForceBonusMessage>(AIImpactForceBonusToken);
			MessengerHub.Unsubscribe<AIGearShiftTimingMessage>(AIGearShiftTimingToken);
			MessengerHub.Unsubscribe<InteractableHitMessage>(InteractableHitToken);
		}

		private void RaceStateChanged(RaceStateId state)
		{
			OnRaceStateChanged(state);
		}

		private void SteamLauncherLaunched(SteamLauncherTiming timing)
		{
			OnSteamLauncherLaunched(timing);
		}

		private void NextTrafficLightSwitchedOff()
		{
			OnNextTrafficLightSwitchedOff();
		}

		private void ActionMomentTriggered(GearShiftTiming timing)
		{
			OnActionMomentTriggered(timing);
		}

		private void InteractableHit(InteractableHitMessage msg)
		{
			// Only pedestrian hits that were not missed count; every other interactable type is
			// ignored.
			if (msg.InteractableType != InteractableType.Pedestrian || msg.HitTiming == InteractableHitTiming.Missed)
			{
				return;
			}
			OnPedestrianHit();
			InteractableData pedestrian = msg.Interactable;
			// The reward position is the player's start position shifted by the pedestrian's side
			// offset on x and its track offset on z; start (0,0,100) with offsets 2 and 30 gives
			// (2,0,130).
			OnPedestrianCashReward(Track.PlayerStartPos + new Vector3(pedestrian.PositionOffsetToSide, 0f, pedestrian.PositionOffsetAlongTrack));
		}

		#region Input

		public void PressSteam()
		{
			// The press carries the current time and CountDownDelay, which stays whatever
			// SetCountDownDelay last set, 0 until then.
			MessengerHub.Publish(new SteamLauncherPressedMessage(this, Time.time, CountDownDelay));
		}

		public void SetCountDownDelay(float delay)
		{
			CountDownDelay = delay;
		}

		public void ReleaseSteam()
		{
			MessengerHub.Publish(new SteamLauncherReleasedMessage(this));
		}

		public void TriggerActionMoment()
		{
			MessengerHub.Publish(new GearShiftMessageUIButtonPressed(this));
		}

		public void Skip()
		{
			// Skip does nothing while timerToSkip is still positive; Update counts it down by the
			// frame time.
			if (timerToSkip > 0f)
			{
				return;
			}
			MessengerHub.Publish(new SkipCarPornMessage(this));
		}

		public void CarPressedMove(int direction)
		{
			// The int is cast straight to CarDirection, so callers must pass that enum's numeric
			// value.
			MessengerHub.Publish(new CarControlPressedMessage(this, (CarDirection)direction));
		}

		public void CarReleasedMove(int direction)
		{
			MessengerHub.Publish(new CarControlReleasedMessage(this, (CarDirection)direction));
		}

		public void IncreaseAcceleration()
		{
			// Unlike the other inputs, this changes the car model directly instead of publishing a
			// hub message.
			Track.PlayerCar.Model.AccelerationBase += ACCELERATION_STEP;
		}

		public void DecreaseAcceleration()
		{
			Track.PlayerCar.Model.AccelerationBase -= ACCELERATION_STEP;
		}

		#endregion
	}
}
