/*
 * Runs gear shifting during a race by measuring how far the car is from the next action moment as
 * a fraction of the gap between the previous and next ones. Setup must be called before Update: it
 * loads camera shake settings, resets RPM and gear, swaps in the account's current car config and
 * subscribes to the UI shift button message. Each Update turns the raw distance into engine RPM
 * and classifies raw and compensated distances into a timing. A button press or an automatic case
 * calls ShiftGear, which adds impact force, advances the gear and publishes messages. Dispose
 * unsubscribes.
 */
using UnityEngine;
using System;
using Zenject;
using Happy.Messages;
using Happy.Types;
using Happy.Feedback_;
using Crashers;

public class GearShiftHandler
{
	private CameraShakeSettings GoodShake;
	private CameraShakeSettings PerfectShake;

	private ICarModel_Writeable CarModel;
	private GearShiftBalanceData GearShiftConfig;
	private ActionMomentHandlerModel ActionMomentHandlerModel;
	private IHappyMessengerHub MessageHub;
	private HappyMessageSubscriptionToken SubscriptionTokenUIButtonPressed;
	/// <summary>
	/// Read from the car config here and again in Setup, since Setup replaces the config.
	/// </summary>
	private ImpactForceCalculator ImpactForceCalculator;
  private UserAccount UserAccount;

	/// <summary>
	/// Zenject factory: the caller supplies the car model, balance data and action moment model,
	/// and the container supplies the messenger hub and user account.
	/// </summary>
	public class Factory : Factory<ICarModel_Writeable, GearShiftBalanceData, ActionMomentHandlerModel, GearShiftHandler>
	{
	}

	public GearShiftHandler(ICarModel_Writeable carModel, GearShiftBalanceData gearShiftBalanceData, ActionMomentHandlerModel actionMomentHandlerModel, IHappyMessengerHub messageHub, UserAccount userAccount)
	{
		CarModel = carModel;
		GearShiftConfig = gearShiftBalanceData;
		ActionMomentHandlerModel = actionMomentHandlerModel;
		MessageHub = messageHub;
		ImpactForceCalculator = CarModel.Config.Stats.ImpactForceCalculator;
	  UserAccount = userAccount;
  }

	/// <summary>
	/// Timing from the raw distance measured at the car's bounds centre, set by Update and by
	/// button presses.
	/// </summary>
	public GearShiftTiming CurrentGearShiftTiming { get; private set; }

	/// <summary>
	/// Timing from the compensated distance, used for the automatic Perfect and Late shifts.
	/// </summary>
	public GearShiftTiming CurrentCompensatedGearShiftTiming { get; private set; }

	#region Application methods

	public void Setup()
	{
		GoodShake = Resources.Load<CameraShakeSettings>("CameraShakeSettings/GearShiftGood");
		PerfectShake = Resources.Load<CameraShakeSettings>("CameraShakeSettings/GearShiftPerfect");

		CurrentGearShiftTiming = GearShiftTiming.None;
		CarModel.EngineRPM = 0.0f;
		CarModel.EngineGear = 0;
    // Replaces the config given at construction, so the impact calculator is re-read from it on
    // the next line.
    CarModel.Config = UserAccount.CurrentCar;
		ImpactForceCalculator = CarModel.Config.Stats.ImpactForceCalculator;
		// CleanupEvents needs this token to unsubscribe.
		SubscriptionTokenUIButtonPressed = MessageHub.Subscribe<GearShiftMessageUIButtonPressed>(TriggerGearShift);
	}

	~GearShiftHandler()
	{
		CleanupEvents();
	}

	private void CleanupEvents()
	{
		MessageHub.Unsubscribe<GearShiftMessageUIButtonPressed>(SubscriptionTokenUIButtonPressed);
	}

	public void Dispose()
	{
		CleanupEvents();
	}

	public void Update()
	{
		// Raw distance comes from the car bounds centre, compensated distance from
		// CarModel.CurrentGearShiftPosition.
		float normalDistance = GetNormalDistancePlayerToNextGearShift();
		float compensatedNormalDistance = GetCompensatedNormalDistancePlayerToNextGearShift();

		UpdateCarEngineRPM(normalDistance);

		if (HasNextGearShift())
		{
      GearShiftTiming oldGearShiftTiming = CurrentGearShiftTiming;
			CurrentGearShiftTiming = GetGearShiftTiming(normalDistance);
      GearShiftTiming oldCompensatedGearShiftTiming = CurrentCompensatedGearShiftTiming;
			CurrentCompensatedGearShiftTiming = GetGearShiftTiming(compensatedNormalDistance);

      // doing somersaults with transmission for high transmission characters.
			float stat = CarModel.Config.Stats.GetStatValue(StatId.Tranny);
			// With a Tranny stat of 2 or more, GetGearShiftTiming returns Perfect as soon as the
			// compensated distance is at or past zero, so ShiftGear fires on every Update where
			// that holds.
			if (stat >= 2f && CurrentCompensatedGearShiftTiming == GearShiftTiming.Perfect)
			{
				ShiftGear(GearShiftTiming.Perfect);
			}

      // Early is published only on the transition into it, not on every frame it lasts.
      if (CurrentGearShiftTiming != oldGearShiftTiming)
      {
        if (CurrentGearShiftTiming == GearShiftTiming.Early)
        {
          MessageHub.Publish(new GearShiftEarlyPointReachedMessage(this));
        }
      }
			// Entering Late on the compensated timing forces a late shift once per transition, so
			// a missed press still advances the gear.
			if (CurrentCompensatedGearShiftTiming != oldCompensatedGearShiftTiming)
			{
				if (CurrentCompensatedGearShiftTiming == GearShiftTiming.Late)
				{
				  ShiftGear(GearShiftTiming.Late);
				}
			}
		}
	}
	#endregion

	/// <summary>  
	/// Called as a UI button event is fired. 
	/// </summary>
	public void TriggerGearShift(GearShiftMessageUIButtonPressed message)
	{
		// Presses are judged on the compensated distance; a None result (outside the triggerable
		// range) ignores the press.
		float compensatedNormalDistance = GetCompensatedNormalDistancePlayerToNextGearShift();
		CurrentGearShiftTiming = GetGearShiftTiming(compensatedNormalDistance);


		if (CurrentGearShiftTiming != GearShiftTiming.None)
		{
			ShiftGear(CurrentGearShiftTiming);
			CurrentGearShiftTiming = GearShiftTiming.None;
		}
	}

	private void ShiftGear(GearShiftTiming timing)
	{
		// The race cheat setting overrides the timing: Lose forces Late, while Perfect and
		// Shift_Win force Perfect.
		if ( RaceCheatData.CurrentRaceCheat != RaceCheatData.CheatType.None )
		{
			switch ( RaceCheatData.CurrentRaceCheat )
			{
				case RaceCheatData.CheatType.Lose :
					timing = GearShiftTiming.Late;
					break;
				case RaceCheatData.CheatType.Perfect :
				case RaceCheatData.CheatType.Shift_Win :
					timing = GearShiftTiming.Perfect;
					break;
			}
		}
		
		
		if (HasNextGearShift())
		{
			// Increase impact State
			float impactForce = ImpactForceCalculator.CalculateGearShiftImpactForce(timing, CarModel.EngineGear);

			CarModel.IncreaseImpactForce(impactForce);
			PublishMessageImpactForceBonus(impactForce);
			
			// Increase infra gear and publish event
			CarModel.EngineGear++;
			PublishMessageChangedGear(timing, CarModel.EngineGear);

			// give a little haptic bump on gear shifts
			CameraShaker cameraShaker = Camera.main.GetComponent<CameraShaker>();
			if (cameraShaker != null)
			{
				if (timing == GearShiftTiming.Perfect)
				{
					cameraShaker.SetShake(PerfectShake);
				}
				else if(timing == GearShiftTiming.Good)
				{
					cameraShaker.SetShake(GoodShake);
				}
			}
		}
		else
		{
			Feedback.Warning("GearShiftHandler", "Can't execute a Gear Shift after the last one was already passed during a given session!");
		}
	}

	// return false if current triggerable gear shift is the last one
	private bool HasNextGearShift()
	{
		return !ActionMomentHandlerModel.DidReachEndOfActionMomentStreak();
	}

	/// <summary>
	/// Return what Gear Shift timing has the player "achieved" according to the distance parameter in seconds.
	/// </summary>
	/// <param name="distanceToGearShift">Distance that the player has to a Gear Shift (in seconds)</param>
	/// <returns>The timing in which the Gear Shift would be triggered</returns>
	private GearShiftTiming GetGearShiftTiming(float distanceToGearShift)
	{
		if (!HasNextGearShift())
		{
			return GearShiftTiming.None;
		}

		float time2normalEarly;
		float time2normalGood;
		float time2normalPerfect;
		float time2normalPerfect_;
		float time2normalGood_;

		float totalDistance = ActionMomentHandlerModel.GetWorldDistanceBetweenPreviousAndNextActionMoment();

		// Thresholds are config ranges divided by the world gap. With gap 160 and the test data:
		// early 35/160=0.219, good 0.078, perfect 0.047, perfect_ 5/-160=-0.031, good_ -0.047.
		time2normalEarly = GearShiftConfig.GearShiftIsTriggerableRange / totalDistance;
		time2normalGood = GearShiftConfig.GoodReactionRange.Start / totalDistance;
		time2normalPerfect = GearShiftConfig.PerfectReactionRange.Start / totalDistance;
		time2normalPerfect_ = GearShiftConfig.PerfectReactionRange.End / -totalDistance;
		time2normalGood_ = GearShiftConfig.GoodReactionRange.End / -totalDistance;

		float tranny = CarModel.Config.Stats.GetStatValue(StatId.Tranny);
		if ( tranny >= 2f ) // 2 is the point of really good transmissions
		{
			// For such transmissions the configured ranges are ignored: any point at or past the
			// shift point is Perfect, and anything before it is None.
			if ( distanceToGearShift <= 0f )
			{
				return GearShiftTiming.Perfect;
			}
			return GearShiftTiming.None;
		}
		
		// Downward stat is bad... here we sharpen if we have a good transmission
		time2normalPerfect = time2normalPerfect + (time2normalGood-time2normalPerfect)*tranny;
		time2normalPerfect_ = time2normalPerfect_ + ( time2normalGood_ - time2normalPerfect_ ) * tranny;

		// Bands checked from the passed side upward: below good_ Late, then Good, Perfect, Good,
		// and Early up to the triggerable range, with None beyond. For example, 0 with tranny 0
		// gives Perfect.
		if (distanceToGearShift < time2normalGood_)
		{
			return GearShiftTiming.Late;
		}
		else if (distanceToGearShift < time2normalPerfect_)
		{
			return GearShiftTiming.Good;
		}
		else if (distanceToGearShift <= time2normalPerfect)
		{
			return GearShiftTiming.Perfect;
		}
		else if (distanceToGearShift <= time2normalGood)
		{
			return GearShiftTiming.Good;
		}
		else if (distanceToGearShift <= time2normalEarly)
		{
			return GearShiftTiming.Early;
		}

		return GearShiftTiming.None;
	}

	// normalized distance from 0 (current gear shift with timing, same as GetNormalDistancePlayerToNextGearShift()) 
	//             to 1 (from current gear-shift to next one with timing)
	// compensates for distance tracking changes depending on speed (nitros, etc...)
	private float GetCompensatedNormalDistancePlayerToNextGearShift()
	{
		float distanceBetweenPreviousAndNextGearShift = ActionMomentHandlerModel.GetWorldDistanceBetweenPreviousAndNextActionMoment();
		float distancePlayerToNextGearShift = ActionMomentHandlerModel.GetWorldPositionNextActionMoment() - GetCompensatedWorldPositionGearShiftTrackingPoint();

		if (distanceBetweenPreviousAndNextGearShift <= 0)
		{
			Feedback.Error("GearShiftHandler", "Invalid distance between Gear Shifts! (avoiding division by null)");
			// Returning 0 makes GetGearShiftTiming treat the car as standing exactly on the shift
			// point.
			return 0;
		}

		// Next moment at 500, tracking point at 460, gap 160 gives 40/160=0.25; the value goes
		// negative once the point is passed.
		float normalDistancePlayerToNextGearShift = distancePlayerToNextGearShift/distanceBetweenPreviousAndNextGearShift;
		return normalDistancePlayerToNextGearShift;
	}

	// 0 means that we are exactly on the next gear shift
	private float GetCompensatedWorldPositionGearShiftTrackingPoint()
	{
		return CarModel.CurrentGearShiftPosition;
	}

	// normalized distance from 0 (current gear shift, aligned with the car position) to 
	// 1 (from current gear-shift to next one)
	private float GetNormalDistancePlayerToNextGearShift()
	{
		float distanceBetweenPreviousAndNextGearShift = ActionMomentHandlerModel.GetWorldDistanceBetweenPreviousAndNextActionMoment();
		float distancePlayerToNextGearShift = ActionMomentHandlerModel.GetWorldPositionNextActionMoment() - GetWorldPositionGearShiftTrackingPoint();

		if (distanceBetweenPreviousAndNextGearShift <= 0)
		{
			Feedback.Error("GearShiftHandler", "Invalid distance between Gear Shifts! (avoiding division by null)");
			return 0;
		}

		float normalDistancePlayerToNextGearShift = distancePlayerToNextGearShift / distanceBetweenPreviousAndNextGearShift;
		return normalDistancePlayerToNextGearShift;
	}

	// 0 means that we are exactly on the next gear shift
	private float GetWorldPositionGearShiftTrackingPoint()
	{
		// Distance is measured along world z only.
		return CarModel.BoundsCenter.z;
	}

	#region Car Effects

	private void UpdateCarEngineRPM(float normalizedDistanceToGearShift)
	{
		// During the countdown RPM is left unchanged by this handler.
		if (CarModel.ActiveStrategyId != CarStrategyId.CountDown)
		{
			// A normalized distance of 0.25 gives RPM 0.75; RPM goes above 1 once the shift point
			// is passed.
			CarModel.EngineRPM = 1 - normalizedDistanceToGearShift;
		}
	}
	#endregion

	#region Publish Methods

	//Publishing methods
	private void PublishMessageChangedGear(GearShiftTiming timing, int gear)
	{
		MessageHub.Publish(new GearShiftMessageChangedGear(this, timing, gear));
	}

	private void PublishMessageImpactForceBonus(float impactForce)
	{
		// Only positive forces are announced; the gear change message is published regardless.
		if (impactForce > 0)
		{
			MessageHub.Publish(new ImpactForceBonusMessage(this, impactForce, ImpactForceSource.GearShift));
		}
	}
	#endregion

}
