using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using Happy.Messages;
using Crashers;

namespace Crashers
{
	/**
	 * ActionMomentHandler spawns and removes the ActionMoments, which control where and how often the player
	 * should press the trigger. The class uses ActionMomentHandlerModel, which contains
	 * the actual ActionMoment objects. ActionMomentHandlerModel fires events whenever
	 * an ActionMoment is added or removed.
	 * 
	 * The animation of the next ActionMoment is switched depending on the value of
	 * GearShiftTiming provided by the track model. If the GearShiftTiming 
	 * is "Perfect", "Good" or "Early", the matching animation is played.
	 * 
	 * The ActionMomentHandler places all ActionMoments throughout the train when it is set up.
	 * */
	public class ActionMomentHandler
	{
		/// <summary>
		/// Create takes the track model and balance data. Zenject resolves the messenger hub.
		/// </summary>
		public class Factory : Factory<TrackModel, GearShiftBalanceData, ActionMomentHandler> { }

		private TrackModel TrackModel;
		private ActionMomentHandlerModel ActionMomentHandlerModel;
		private GearShiftBalanceData GearShiftConfig;
		private IHappyMessengerHub MessageHub;
		
		private HappyMessageSubscriptionToken SubscriptionTokenChangedGear;
		private bool DidPublishMessageDidReachEndOfGearShiftStreak;
		
		private GearShiftTiming oldActionMomentTiming; //last actionmomentTiming which was executed
		
		private List<GameObject> DebugCubes;
		
		public ActionMomentHandler (TrackModel trackModel, GearShiftBalanceData gearShiftBalanceData, IHappyMessengerHub messageHub)
		{
			this.TrackModel = trackModel;
			this.ActionMomentHandlerModel = this.TrackModel.ActionMomentHandlerModel;
			GearShiftConfig = gearShiftBalanceData;
			MessageHub = messageHub;
			DebugCubes = new List<GameObject>();
		}

		/// <summary>
		/// The queue is filled before SetupModel stores the positions. Setup must run before
		/// InstantiateAndDeactivate. A second call would add another set of moments and another
		/// subscription.
		/// </summary>
		public void Setup()
		{
			SubscriptionTokenChangedGear = MessageHub.Subscribe<GearShiftMessageChangedGear>(FocusOnNextGearShift);
			
			DidPublishMessageDidReachEndOfGearShiftStreak = false;
			SetupActionMomentsInTrackModel();
			SetupModel();
		}

		public void InstantiateAndDeactivate(IAssetProvider AssetProvider)
		{
			IEnumerable<ActionMoment> actionMoments = this.ActionMomentHandlerModel.GetAllActiveActionMoments();
			foreach (ActionMoment actionMoment in actionMoments)
			{
				actionMoment.ActionMomentGameObject = AssetProvider.Instantiate("ActionMoment", GetType());
				// The true argument also searches inactive children.
				actionMoment.ActionMomentAnimator = actionMoment.ActionMomentGameObject.GetComponentInChildren<ActionMomentAnimator>(true).Animator;
				actionMoment.ActionMomentGameObject.SetActive(false);
			}
		}
		
		public void Dispose ()
		{
			MessageHub.Unsubscribe<GearShiftMessageChangedGear>(SubscriptionTokenChangedGear);
			ClearDebugNodes ();
		}

		public void Update()
		{
			GearShiftTiming newActionMomentTiming = this.TrackModel.CurrentActionMomentTiming;
			// With a Tranny stat of 2 or more, the next moment always plays Perfect. The timing
			// check below is skipped, so oldActionMomentTiming is not updated.
			float tranny = TrackModel.PlayerCar.Model.Config.Stats.GetStatValue(StatId.Tranny);
			if(tranny >= 2)
			{
				if(ActionMomentHandlerModel.NextActionMoment != null)
				{
					ActionMomentHandlerModel.NextActionMoment.ActionMomentAnimator.Play("BoostPointPerfect", 0, 0);
				}
				return;
			}
			// Play restarts at normalized time 0, so it runs only when the timing changes.
			// oldActionMomentTiming starts at the enum default, so nothing plays until the timing
			// differs from it.
			if(newActionMomentTiming!=oldActionMomentTiming) //only executes after a gearshift and for the first big gearshift
			{
				if(ActionMomentHandlerModel.NextActionMoment!=null)
				{
					switch(newActionMomentTiming)
					{
					case GearShiftTiming.Early:
						{
							ActionMomentHandlerModel.NextActionMoment.ActionMomentAnimator.Play("BoostpointEarly",0, 0);
							break;
						}

					case GearShiftTiming.Good:
						{
							ActionMomentHandlerModel.NextActionMoment.ActionMomentAnimator.Play("BoostPointGood", 0, 0);
							break;
						}
						
					case GearShiftTiming.Perfect:
						{
							ActionMomentHandlerModel.NextActionMoment.ActionMomentAnimator.Play("BoostPointPerfect", 0, 0);
							break;
						}
						
					// Unknown timings fall back to the Early animation. State names must match the
					// animator exactly, including "Boostpoint" with a lower-case p.
					default:
						{
							ActionMomentHandlerModel.NextActionMoment.ActionMomentAnimator.Play("BoostpointEarly",0, 0);
							break;
						}
					}
				}
				// This is updated even when no next moment exists, so that change is not replayed
				// later.
				oldActionMomentTiming = TrackModel.CurrentActionMomentTiming;
			}
		}
		
		/**
		 * This method fills the ActionMomentHandlerModel with the ActionMoments of the streak.
		 */
		private void SetupActionMomentsInTrackModel()
		{
			// distance between the first and the last action moment
			float gearShiftStreakOnTrackWorldLength = GetActionMomentStreakWorldLength ();
			
			// calculating the gear shift amount
			int gearShiftCount = GetGearShiftCountOnTrack (gearShiftStreakOnTrackWorldLength);
			
			// create all gear shifts within the gear shift streak
			CreateAndAddActionMomentListToTrackModel (gearShiftCount);

			// Debug cubes are only spawned while a race cheat is active. They cover every moment
			// created above.
			if(RaceCheatData.CurrentRaceCheat != RaceCheatData.CheatType.None)
			{
				SpawnDebugNodes();
			}
		}

		public void ClearDebugNodes()
		{
			foreach(GameObject cube in DebugCubes)
			{
				GameObject.Destroy(cube);
			}
		}
		
		public void SpawnDebugNodes ()
		{
			foreach (ActionMoment actionMoment in ActionMomentHandlerModel.UpcomingActionMoments)
			{
				SpawnDebugNodeforActionMoment(actionMoment);
			}
		}
		
		public void TranslateDebugNodes (Vector3 translate)
		{
			foreach(GameObject cube in DebugCubes)
			{
				cube.transform.Translate(translate);
			}
		}

		/**
		 * Method that spawns cubes visualizing the different reaction ranges and the spawn position of a given ActionMoment.
		 * FOR DEBUGGING PURPOSES ONLY.
		 */
		private void SpawnDebugNodeforActionMoment(ActionMoment pMoment)
		{
			var balanceData = GearShiftConfig;
			float triggerRange = balanceData.GearShiftIsTriggerableRange;
			// Start and End span the range around the spawn point. Example: Start 2, End 4 gives a
			// 6 long cube centred at spawn+1, covering spawn-2 to spawn+4 on z.
			float shiftRange = balanceData.GoodReactionRange.Start + balanceData.GoodReactionRange.End;
			float perfectRange = balanceData.PerfectReactionRange.Start + balanceData.PerfectReactionRange.End;

			Vector3 spawnPos = pMoment.SpawnPosition;

			// The trigger cube covers triggerRange on z and ends exactly at the spawn position.
			Vector3 triggerpos = spawnPos - new Vector3(0, 0, triggerRange/2);
			Vector3 shiftpos =  spawnPos + new Vector3(0, 0, shiftRange/2) - new Vector3(0, 0, balanceData.GoodReactionRange.Start);
			Vector3 perfectpos = spawnPos + new Vector3(0, 0, perfectRange/2)  - new Vector3(0, 0, balanceData.PerfectReactionRange.Start);
			
			GameObject trigger = GameObject.CreatePrimitive (PrimitiveType.Cube);
			GameObject shift = GameObject.CreatePrimitive (PrimitiveType.Cube);
			GameObject perfect = GameObject.CreatePrimitive (PrimitiveType.Cube);
			
			trigger.transform.position = triggerpos;
			trigger.transform.localScale =  new Vector3 (1, 1, triggerRange);
			trigger.GetComponent<Renderer> ().material.color = new Color (1f, 0f, 0f, 0.5f);
			
			shift.transform.position = shiftpos;
			shift.transform.localScale = new Vector3 (0.9f, 1.2f, shiftRange);
			shift.GetComponent<Renderer> ().material.color = new Color (0f, 0f, 1f, 0.5f);
			
			perfect.transform.position = perfectpos;
			perfect.transform.localScale = new Vector3 (0.8f, 1.4f, perfectRange);
			perfect.GetComponent<Renderer> ().material.color = new Color (0f, 1f, 0f, 0.5f);
			
			DebugCubes.Add(trigger);
			DebugCubes.Add (shift);
			DebugCubes.Add (perfect);
		}
		
		/**
		 * Saving configuration data in model.
		 * This data is mostly used by ActionMoments when setting up the ActionMoments.
		 */
		private void SetupModel ()
		{
			ActionMomentHandlerModel.GearShiftConfig = GearShiftConfig;
			ActionMomentHandlerModel.WorldPositionStart = TrackModel.PlayerStartPos.z;
			ActionMomentHandlerModel.WorldPositionDestination = TrackModel.TriggerCrashStatePos.z;
		}

		/**
		 * Method that creates a given number of Action Moments by distributing them along the Train. 
		 * This is where the curve for the Action Moment distribution is placed.
		 */
		private void CreateAndAddActionMomentListToTrackModel(int gearShiftCount)
		{
			Vector3 position = Vector3.zero;
			
			// direction from player's start position to train's center (which is TrackCenter)
			Vector3 playerToTrainCenterDirection =  (TrackModel.TrackCenter - TrackModel.PlayerStartPos).normalized;
			
			// With a count of 0 this float division gives infinity rather than throwing, and the
			// loop creates nothing.
			float shiftLengthfactor = 0.5f / gearShiftCount;
			
			// calculated position of the action moment based on its fraction within the track
			for (int actionMomentId = 0; actionMomentId < gearShiftCount; actionMomentId++)
			{
				ActionMoment actionMoment = new ActionMoment();
				actionMoment.Id = actionMomentId;

				float startFactor = 1f;
				float endFactor = 1f;
				float middleFactor = 1f;
				
				// the position of the first action moment is determined by a value in the track model
				if (actionMomentId == 0)
				{
					actionMoment.IsVisible = true;
					position = TrackModel.PlayerStartPos + playerToTrainCenterDirection * GearShiftConfig.DistanceToFirstActionMoment;
				}
				// the position of the other action moments is distributed along the entire train by the distribution curve
				else
				{
					// Offset beyond the first moment is id * length/4 * curve(id/3). With 5
					// moments only ids 1 to 3 use it, sampling the curve at 1/3, 2/3 and 1.
					// Example: length 40, id 2, curve 0.5 gives 20 * 0.5 = 10. The 4 and 3 are
					// fixed, not taken from gearShiftCount.
					float middleDistance = GetActionMomentStreakWorldLength()/4;
					float fraction = (actionMomentId * middleDistance);

					float normalizedGearShiftId = actionMomentId/3f;
					float gearShiftDistributionValue = GearShiftConfig.GearShiftDistributionCurve.Evaluate(normalizedGearShiftId);
					
					position = TrackModel.PlayerStartPos + playerToTrainCenterDirection * (fraction * gearShiftDistributionValue) + playerToTrainCenterDirection * GearShiftConfig.DistanceToFirstActionMoment;

					startFactor -= shiftLengthfactor;
					endFactor += shiftLengthfactor;
					position *= middleFactor;
				}
				
				// the last action moment is placed at a fixed distance before the train's center
				if (actionMomentId+1 == gearShiftCount)
				{
					// The last moment overrides any earlier placement, including id 0 when only
					// one moment exists.
					position = TrackModel.TrackCenter - playerToTrainCenterDirection * GearShiftConfig.DistanceLastActionMomentToCenter;
				}
				
				actionMoment.SpawnPosition = position;
				// Queue order is id order, and moments are consumed in that order.
				ActionMomentHandlerModel.AddActiveActionMoment (actionMoment);
			}
		}

		/**
		 * Method for applying geometry of train to an action streak.
		 * 
		 * First, the distance between the player and the geometric track's center is calculated (which equals the player's distance to the train's center).
		 * Second, a margin between the player and the first action momemnt and a margin between the final action moment and the train's center is subtracted
		 * from the distance in order to determine the action streak's world length (which may be viewed as a distance within the train)
			*/
		private float GetActionMomentStreakWorldLength ()
		{
			float zDistance;
			float actionMomentStreakWorldLength;

			Vector3 playerStartPos = TrackModel.PlayerStartPos;
			// calculating distance from player to track's center
			zDistance = Mathf.Abs (playerStartPos.z - TrackModel.TrackCenter.z);

			// these world margins determine the distance between player and the first action moment and
			// distance between the last action moment and the train's center
			actionMomentStreakWorldLength = zDistance 
				- GearShiftConfig.DistanceToFirstActionMoment
					- GearShiftConfig.DistanceLastActionMomentToCenter;
			return actionMomentStreakWorldLength;
		}
		
		/**
		 * Helper method returning a specified number of gear shifts. This number may be incremented or decremented based
		 * with different conditions. For now, the number is always 5
		 */
		private int GetGearShiftCountOnTrack (float gearShiftStreakOnTrackWorldLength)
		{
			// The streak length argument is ignored, so the count is always 5.
			int gearShiftCount = 5;
			
			return gearShiftCount;
		}
			
		/**
		 * Callback for the message that the gear was changed.
		 * The achieved timing is stored in the next ActionMoment and the handler moves on to the following one.
		 * After the last ActionMoment, a message is published once.
		 */
		public void FocusOnNextGearShift (GearShiftMessageChangedGear message)
		{
			GearShiftTiming timing = message.Timing;
		
			// The end-of-streak message goes out on the first gear change after the last moment is
			// passed, not when it is passed. It is sent once per Setup; later changes are ignored.
			if (!ActionMomentHandlerModel.DidReachEndOfActionMomentStreak ())
			{
				// The timing is stored before the dequeue, so it lands in PassedActionMoments and
				// shows up in AchievedTimings.
				ActionMomentHandlerModel.NextActionMoment.AchievedTiming = timing;
				ActionMomentHandlerModel.MoveOnToNextActionMoment ();
			}
			// shift indicates the end of a streak
			else
			{
				if (!DidPublishMessageDidReachEndOfGearShiftStreak)
				{
					DidPublishMessageDidReachEndOfGearShiftStreak = true;
					MessageHub.Publish<ActionMomentMessagePassedLastOne> (new ActionMomentMessagePassedLastOne (this));
				}
			}
		}
	}
}
