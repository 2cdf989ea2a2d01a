using System;
using System.Collections.Generic;
using System.Linq;
using Happy.Extensions;
using Happy.Messages;
using Happy.Random;
using Happy.Utils;
using UnityEngine;
using Happy.Feedback_;
using Crashers.PowerUps;

namespace Crashers
{
    /// <summary>
    /// Drives the opponent from the player's z position: it fires at each gear shift pad as the
    /// player passes it, and it adds impact force in planned chunks that together make up MaxIF.
    /// </summary>
    public class OpponentCarAI : ICarAI
    {
    	/// <summary>
    	/// Log tag for this class.
    	/// </summary>
    	private const string LOG_TAG = "OpponentCarAI";

    	/// <summary>
    	/// The queue of Gear shifts planned for this round.
    	/// </summary>
    	/// <remarks>Read only.</remarks>
    	private Queue<GearShiftTiming> GearShiftTimings;
    	private SteamLauncherTiming LauncherTiming;

    	/// <summary>
    	/// The Opponent's ICarModel.
    	/// </summary>
    	private readonly ICarModel_Writeable CarModel;

    	/// <summary>
    	/// The track model for this round.
    	/// </summary>
    	private readonly TrackModel TrackModel;

    	/// <summary>
    	/// The HappyHub for MVC-communication.
    	/// </summary>
    	private readonly IHappyMessengerHub MessengerHub;

    	/// <summary>
    	/// The user account to request data.
    	/// </summary>
    	private readonly UserAccount UserAccount;

    	/// <summary>
    	/// The queue of ActionMoments for this round.
    	/// </summary>
    	private Queue<ActionMoment> ActionMomentQueue;

    	/// <summary>
    	/// The queue of Powerups for this round.
    	/// </summary>
    	private Queue<InteractableData> InteractableQueue;

    	/// <summary>
    	/// The delay for press (in seconds).
    	/// </summary>
    	private float ActionMomentOffset;

    	/// <summary>
    	/// The powerup delay for press (in seconds).
    	/// </summary>
    	private float PowerupOffset;

    	/// <summary>
    	/// The time at which the delay should be removed.
    	/// </summary>
    	private float DecideNextOffsetTime = .5f;

    	/// <summary>
    	/// The range for the delay calculations.
    	/// The offset time will be clamped in the range of this interval.
    	/// </summary>
    	private Interval<float> TimeOffsetRange = new Interval<float>(-1f, 0.5f);

    	/// <summary>
    	/// The Message subscription token for the launch message.
    	/// </summary>
    	/// <remarks>See the SteamLauncherModel for details about launch.</remarks>
    	private HappyMessageSubscriptionToken SteamLauncherMessageToken;

    	/// <summary>
    	/// The range for impact force increase calculations.
    	/// The impact force ratio will be clamped in the range of this interval.
    	/// </summary>
    	Interval<float> ImpactForceRatioRange = new Interval<float>(.75f, 1.5f);

    	/// <summary>
    	/// The random number generator, used when creating the delay.
    	/// </summary>
    	readonly IRandomNumberGenerator RNG;

    	/// <summary>
    	/// MaxIF is this round's impact force budget, split into ShiftValues. ShiftIndex is shared
    	/// by gear shifts and the launch, so chunks are used in the order those events happen.
    	/// </summary>
    	float MaxIF;
    	float[] ShiftValues;
    	int ShiftIndex;

        public OpponentCarAI(ICarModel_Writeable carModel, TrackModel trackModel, IHappyMessengerHub messengerHub,
        	IBalanceDataProvider balanceDataProvider, UserAccount account, IRandomNumberGenerator rng, Crashers.PowerUps.PowerUpFactory powerupFactory)
        {
            CarModel = carModel;
            TrackModel = trackModel;
            MessengerHub = messengerHub;
            UserAccount = account;
            RNG = rng;
            // Needs TrackModel, so it must stay after TrackModel is assigned.
            ActionMomentQueue = BuildGearShiftQueue();
            ActionMomentOffset = 0;
            PowerupOffset = 0;
			
			float weightclassRemapMaxValue = balanceDataProvider.WeightclassBalanceData[this.CarModel.WeightClass.ToString()].AiImpactForceMaxScale;
			float weightclassRemapMinValue = balanceDataProvider.WeightclassBalanceData[this.CarModel.WeightClass.ToString()].AiImpactForceMinScale;
			//try to get the skew and grab the skew from this weightclass
			float aiImpactForceSkew = balanceDataProvider.WeightclassBalanceData[this.CarModel.WeightClass.ToString()].AiImpactForceRandomSkew;
			// A skew of 0 would make the divisor Exp(0) - 1 zero below and give NaN, so a missing
			// value falls back to 5.
			if(aiImpactForceSkew == 0)
			{
				aiImpactForceSkew = 5f;
			}
			float randomRemapValue = UnityEngine.Random.Range(0f, 1f);
			
			if (account.IsInMultiplayer) {
				float _enemySkillValue = account.PossibleMultiplayerOpponenets[account.SelectedMultiplayerOpponentIndex].EnemySkillValue;
				if (_enemySkillValue > 0) {
					// A skill of 1 or more sets the draw to 1, so impactMul is exactly 1 and
					// remapValue equals AiImpactForceMinScale.
					if (_enemySkillValue >= 1) {
						  randomRemapValue = 1;
					}
					if (_enemySkillValue > 0.9f) {
						// Above 0.9 the skew rises steeply, e.g. skill 0.95 gives 5 + 0.05 * 100 =
						// 10. Below that the table skew is scaled down linearly with a floor of 1,
						// e.g. skew 5 at skill 0.45 gives 2.5.
						aiImpactForceSkew = 5 + ( (_enemySkillValue - 0.9f) * 100);
					} else {
						
						aiImpactForceSkew = aiImpactForceSkew * (_enemySkillValue / 0.9f);
						 if (aiImpactForceSkew < 1) {
							aiImpactForceSkew = 1;
						}  
					}
				} }
			
			// Maps the draw r in [0, 1] onto [0, 1] along an exponential curve, with 0 giving 0
			// and 1 giving 1. A larger skew pushes results toward 0, e.g. skew 5 and r 0.5 give
			// (e^2.5 - 1) / (e^5 - 1), about 11.18 / 147.41 = 0.076, so remapValue stays close to
			// AiImpactForceMaxScale.
			float impactMul = (Mathf.Exp(aiImpactForceSkew * randomRemapValue) - 1) / (Mathf.Exp(aiImpactForceSkew) - 1);

			//actual final remap value
			float remapValue = Mathf.Lerp(weightclassRemapMaxValue, weightclassRemapMinValue, impactMul);
			//see how much stock AI impact force is different from our max impact force for this race
			MaxIF = Mathf.Round (UserAccount.SelectedRaceData.Opponent.ImpactForceMAX * remapValue); //subtract the max opponent impact force by the initial impact force to compensate
			// Removes the share of impact force the car starts with, so the chunks only add the
			// rest. This step is not rounded.
			MaxIF -= UserAccount.SelectedRaceData.Opponent.ImpactForceMAX * balanceDataProvider.WeightclassBalanceData[carModel.WeightClass.ToString()].StartingIF;
            // Reads MaxIF, so it must run after MaxIF is final.
            ShiftValues = BuildShiftValues();

			//set the opponent impact force to 0
			CarModel.ImpactForceBase = 0;
			CarModel.ImpactForceSpeed = 0;
			CarModel.AdditionalImpactForcePerSecond = 0;
            // Built after the impact force setup. The two timing builders below draw from RNG, one
            // draw per call that falls in a random branch.
            InteractableQueue = BuildInteractableQueue();
            GearShiftTimings = CreateGearShiftTimings();
            LauncherTiming = CreateLauncherTiming();
        }

    	/// <summary>
    	/// Check if the AI decer still has ActionMoments to shift in.
    	/// </summary>
    	/// <value><c>true</c> if it has another ActionMoment; otherwise, <c>false</c>.</value>
    	/// <remarks>ActionMoment refers to the gear shifter pads placed on the road. They appear gray on track.</remarks>
        private bool HasNextActionMoment
        {
            get { return ActionMomentQueue.Count > 0; }
        }

    	/// <summary>
    	/// Check if the AI decer still has powerups to shift in.
    	/// </summary>
    	/// <value><c>true</c> if it has another powerup; otherwise, <c>false</c>.</value>
        private bool HasNextPowerup
        {
            get { return InteractableQueue.Count > 0; }
        }

    	/// <summary>
    	/// Gets the next ActionMoment from the queue.
    	/// </summary>
        private ActionMoment NextActionMoment
        {
            get { return ActionMomentQueue.Peek(); }
        }

    	/// <summary>
    	/// Gets the next Powerup from the queue.
    	/// </summary>
        private InteractableData NextPowerup
        {
            get { return InteractableQueue.Peek(); }
        }

    	/// <summary>
    	/// Gets the Z position of the player.
    	/// </summary>
        private float PlayerPos
        {
            get { return TrackModel.PlayerCar.Model.Position.z; }
        }

    	/// <summary>
    	/// Gets the max speed of the player.
    	/// </summary>
        private float PlayerSpeed
        {
            get { return TrackModel.PlayerCar.CarMaxSpeed; }
        }

        private float PlayerStartPos { get { return this.TrackModel.PlayerStartPos.z; } }


    	/// <summary>
    	/// Gets the impact force of the player.
    	/// </summary>
        private float PlayerImpactForce
        {
            get { return TrackModel.PlayerCar.Model.ImpactForceTotal; }
        }

    	/// <summary>
    	/// Gets the Impact Force ratio base on the player impact force and car impact force.
    	/// </summary>
        private float ImpactForceRatio 
        {
			// Player total divided by opponent total, clamped to [0.75, 1.5].
			get { return (PlayerImpactForce / CarModel.ImpactForceTotal).Clamp(ImpactForceRatioRange); }
        }

        //we want to build the shift timings list with the IF at different shifts that sum up to the max IF
        private float[] BuildShiftValues()
        {
        	// The first five entries are MaxIF / 6, each scaled by (1 - previous variance) * (1 +
        	// new variance), with variance in [0, 0.2]. The last entry takes the remainder, so the
        	// six always add up to MaxIF. Example: MaxIF 600, previous variance 0.1, new variance
        	// 0.2 gives 100 * 0.9 * 1.2 = 108. No early entry can exceed 120, so for a
        	// non-negative MaxIF the last entry is never negative.
        	float[] IFValues = new float[6];
        	float runningSum = 0;
        	float maxIFVariance = 0f;
        	for(int i = 0; i < IFValues.Length - 1; i++)
        	{
        		//always add equal amounts
        		IFValues[i] = 0 + MaxIF / IFValues.Length;
        		//subtract the previous variance
        		IFValues[i] -= IFValues[i] * maxIFVariance;
        		if(i + 1 != IFValues.Length)
        		{
	        		//change variance
	        		maxIFVariance = UnityEngine.Random.Range(0f, .2f);
	        		//now add the variance back in
					IFValues[i] += IFValues[i] * maxIFVariance;
				}
        		//add the Impact force to our running sum
        		runningSum += IFValues[i];
        	}
        	//set the last Impact force equal to the remaining sum
        	IFValues[IFValues.Length - 1] = MaxIF - runningSum;
        	//return the values

        	return IFValues;
        }

    	/// <summary>
    	/// Builds the gear shift queue.
    	/// </summary>
    	/// <returns>The AIs ActionMoment queue.</returns>
        private Queue<ActionMoment> BuildGearShiftQueue()
        {
	        // Sorted by z so the front of the queue is always the nearest pad ahead. Pads are
	        // dequeued only as they are triggered.
	        var queue = TrackModel.ActionMomentHandlerModel
				.GetAllActiveActionMoments()
				.OrderBy(am => am.SpawnPosition.z);

            return new Queue<ActionMoment>(queue);
        }

		/// <summary>
		/// Builds the interactable queue.
		/// </summary>
		/// <returns>The instances queue.</returns>
		private Queue<InteractableData> BuildInteractableQueue()
        {
            // Only powerups are kept. Their positions are offsets from the player's start, so they
            // are sorted by that offset.
            var queue = TrackModel.InteractableModel.Interactables.Where(ia => ia.Type.IsPowerup()).OrderBy(ia => ia.PositionOffsetAlongTrack) ;

            return new Queue<InteractableData>(queue);
        }

    	/// <summary>
    	/// Method called during an update cycle.
    	/// </summary>
        public void UpdateAI()
        {	
            UpdateActionMoment();
            UpdatePowerup();
        }

    	/// <summary>
    	/// Method call to set up the AI.
    	/// </summary>
        public void SetupAI()
        {
        	SteamLauncherMessageToken = MessengerHub.Subscribe<SteamLauncherLaunchedMessage>(TriggerLaunch);
        }

    	/// <summary>
    	/// Method called to stop the AI.
    	/// </summary>
    	public void StopAI()
    	{
    		MessengerHub.Unsubscribe<SteamLauncherLaunchedMessage>(SteamLauncherMessageToken);
    	}


    	/// <summary>
    	/// Method called to update ActionMoment shifting.
    	/// </summary>
    	/// <remarks>ActionMoment refers to the gear shifter pads placed on the road. They appear gray on track.</remarks>
        void UpdateActionMoment()
        {
            if (!HasNextActionMoment) return;

            // The offset is recomputed only while the target is at least DecideNextOffsetTime
            // away. After that it is frozen, so the trigger point stops moving as the player
            // approaches.
            if (IsCloseTo(NextActionMoment))
            {
                if (IsInTriggerRange(NextActionMoment, ActionMomentOffset))
                {
                    TriggerGearShift();
                }
            }
            else
            {
                AdjustActionMomentOffset();
            }
        }

    	/// <summary>
    	/// Method called to update Powerup shifting.
    	/// </summary>
        void UpdatePowerup()
        {
            if (!HasNextPowerup) return;

            if (IsCloseTo(NextPowerup))
            {
                if (IsInTriggerRange(NextPowerup, PowerupOffset))
                {
                    TriggerPowerup();
                }
            }
            else
            {
                AdjustPowerupOffset();
            }
        }

    	/// <summary>
    	/// Determines if the Player is close to the specific z position.
    	/// </summary>
    	/// <returns><c>true</c> if close to the given z position; otherwise, <c>false</c>.</returns>
    	/// <param name="zPosition">Z position.</param>
		bool IsCloseTo(float zPosition)
		{

			// Uses the player's max speed, not the current speed. A target already passed gives a
			// negative time and counts as close.
			var distance = zPosition - PlayerPos;
			var time = distance / PlayerSpeed;


            return time < DecideNextOffsetTime;
		}
		bool IsCloseTo(ActionMoment actionMoment)
		{
			return IsCloseTo(actionMoment.SpawnPosition.z);
		}

		bool IsCloseTo(InteractableData interactable)
        {
			return IsCloseTo(PlayerStartPos + interactable.PositionOffsetAlongTrack);
        }

		/// <summary>
		/// Determines if the player is in the trigger range of the specific z position and offset time.
		/// </summary>
		/// <returns><c>true</c> if in the trigger range of the position and offset; otherwise, <c>false</c>.</returns>
		/// <param name="position">Z position.</param>
		/// <param name="timeOffset">Time offset.</param>
		bool IsInTriggerRange(float position, float timeOffset)
		{

			// Fires once the player passes the target shifted by offset * speed. With an offset in
			// [-1, 0.5] seconds, that is from one second before to half a second after the target,
			// e.g. offset -0.5 at speed 40 fires 20 units early.
			return PlayerPos > position + (timeOffset * PlayerSpeed);
		}
		bool IsInTriggerRange(ActionMoment actionMoment, float offset)
		{
			return IsInTriggerRange(actionMoment.SpawnPosition.z, offset);
		}

		bool IsInTriggerRange(InteractableData interactable, float offset)
        {
            return IsInTriggerRange(PlayerStartPos + interactable.PositionOffsetAlongTrack, offset);
        }

    	/// <summary>
    	/// Triggers the AIs gear shift.
    	/// </summary>
    	/// <remarks>This method adds the planned impact force for this shift to the car.</remarks>
        void TriggerGearShift()
        {
            // Takes one planned timing per pad. Five are queued.
            var timing = GearShiftTimings.Dequeue();
            var shiftValue = ShiftValues[ShiftIndex];
            CarModel.ImpactForce += shiftValue;
            MessengerHub.Publish(new AIImpactForceBonusMessage(this, shiftValue, ImpactForceSource.GearShift));
            MessengerHub.Publish(new AIGearShiftTimingMessage(this, timing));
            // Dequeued only after firing, so the next frame checks the following pad.
            ActionMomentQueue.Dequeue();
            Feedback.Log(LOG_TAG, "Triggered {0} ActionMoment with {1}ms delay and gained {2} IF", timing, Mathf.RoundToInt(ActionMomentOffset * 1000), shiftValue);

            ShiftIndex++;

        }

        void TriggerPowerup()
        {
            
        }

        /// <summary>
        /// Spends the next chunk just as a gear shift does. LauncherTiming is only logged here.
        /// </summary>
        void TriggerLaunch(SteamLauncherLaunchedMessage message)
        {	
        	var timing = LauncherTiming;
        	var shiftValue = ShiftValues[ShiftIndex];
            CarModel.ImpactForce += shiftValue;
            MessengerHub.Publish(new AIImpactForceBonusMessage(this, shiftValue, ImpactForceSource.Launch));
            Feedback.Log(LOG_TAG, "Triggered {0} Launcg  with and gained {1} IF", timing, shiftValue);

            ShiftIndex++;
        }

    	/// <summary>
    	/// Adjusts the AIs ActionMoment time offset based on the players impact force.
    	/// </summary>
        void AdjustActionMomentOffset()
        {
			// Maps the clamped ratio from ImpactForceRatioRange onto TimeOffsetRange, so the
			// opponent's timing follows the relative strength of the two cars.
			ActionMomentOffset = ImpactForceRatio.Remap(ImpactForceRatioRange, TimeOffsetRange);
        }

		/// <summary>
		/// Adjusts the AIs powerup  time offset based on the players impact force.
		/// </summary>
		void AdjustPowerupOffset()
        {
			PowerupOffset = ImpactForceRatio.Remap(ImpactForceRatioRange, TimeOffsetRange);
        }

        /// <summary>
        /// Creates the Shift timings depending on the given data from Player Model.
        /// </summary>
        /// <returns>The gear shift timings.</returns>
        Queue<GearShiftTiming> CreateGearShiftTimings()
        {
        	//setup the list of shift timings to return
			Queue<GearShiftTiming> shiftTimings = new Queue<GearShiftTiming>(5);
        	//grab the opponents GSM information.
        	OpponentDefinition EnemyDefinition = UserAccount.SelectedRaceData.Opponent.EnemyDefinition;
        	//enqueue all the shift values
			shiftTimings.Enqueue( GetGearShiftTimingForChance(EnemyDefinition.GSM1) );
			// One timing per GSM value, in pad order.
			shiftTimings.Enqueue( GetGearShiftTimingForChance(EnemyDefinition.GSM2) );
        	shiftTimings.Enqueue( GetGearShiftTimingForChance(EnemyDefinition.GSM3) );
			shiftTimings.Enqueue( GetGearShiftTimingForChance(EnemyDefinition.GSM4) );
        	shiftTimings.Enqueue( GetGearShiftTimingForChance(EnemyDefinition.GSM5) );

        	//return the shift values
			return shiftTimings;
        }

        /// <summary>
        /// Gets the gear shift timing for the chance passed in.
        /// </summary>
        /// <returns>The gear shift timing for chance.</returns>
        /// <param name="chance">Chance.</param>
		GearShiftTiming GetGearShiftTimingForChance (float chance)
        {
            // After remapping to [0, 2]: below 1, Good with that chance, otherwise Early. Exactly
            // 1 is always Good. Above 1, Perfect with chance - 1, otherwise Good. Example: 0.25
            // becomes 0.5 for an even Good/Early split, and 0.75 becomes 1.5 for an even
            // Perfect/Good split.
            GearShiftTiming retVal = GearShiftTiming.Early;
            // Remap the chance so that it includes all three timings
			chance = chance.Remap(0f, 1f, 0f, 2F);
			// Treat Good chances like a Bool
            if (chance < 1) {
                if (RNG.Bool(chance))
                    retVal = GearShiftTiming.Good;
            }
            // The default Good
            else if (chance == 1)
                retVal = GearShiftTiming.Good;
            // Treat Chance like a Bool for Perfect
            else if (RNG.Bool(chance - 1))
                retVal = GearShiftTiming.Perfect;
            // Otherwise set it back to Good
            else
                retVal = GearShiftTiming.Good;

            return retVal;
        }

        /// <summary>
        /// Creates a list of Powerups for the AI. The AI will execute these powerups from
        /// first to last without choice.
        /// </summary>
        /// <returns>The list of powerups.</returns>
        Queue<string> CreatePowerupTimings()
        {
            // Pads with "Empty" up to each powerup's Slot, capped at 5, so each Id lands at index
            // Slot when Slots ascend. A Slot at or below the current size adds no padding. The
            // queue is then filled to InteractableQueue.Count, which must already be built.
            Queue<string> powerups = new Queue<string>(5);
            var data = UserAccount.SelectedRaceData.Opponent;
            int size = 0;

            foreach(PowerUpInfo powerup in data.Powerups) {
                for(;size < powerup.Slot && size < 5; size++) {
                    powerups.Enqueue("Empty");
                }
                powerups.Enqueue(powerup.Id);
                size++;
            }

            for(int i = size; i < InteractableQueue.Count; i++) {
                powerups.Enqueue("Empty");
            }
            return powerups;
        }

        SteamLauncherTiming CreateLauncherTiming()
        {
        	float launchValue = UserAccount.SelectedRaceData.Opponent.EnemyDefinition.Launch;
        	return GetSteamLauncherTimingForChance(launchValue);
        }

        SteamLauncherTiming GetSteamLauncherTimingForChance(float chance)
        {
            // Same scheme as gear shifts, but the lowest outcome is Missed.
            SteamLauncherTiming retVal = SteamLauncherTiming.Missed;
            // Remap the chance so that it includes all three timings
            chance = chance.Remap(0f, 1f, 0f, 2F);
            // Treat Good chances like a Bool
            if (chance < 1) {
                if (RNG.Bool(chance))
                    retVal = SteamLauncherTiming.Good;
            }
            // The default Good
            else if (chance == 1)
                retVal = SteamLauncherTiming.Good;
            // Treat Chance like a Bool for Perfect
            else if (RNG.Bool(chance - 1))
                retVal = SteamLauncherTiming.Perfect;
            // Otherwise set it back to Good
            else
                retVal = SteamLauncherTiming.Good;

            return retVal;
        }
    }
}
