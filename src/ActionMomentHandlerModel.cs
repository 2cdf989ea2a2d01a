using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Happy.Messages;

namespace Crashers
{
	/**
	 * Model of the ActionMomentHandler.
	 * The Queue contains the running ActionMoments. After an ActionMoment has been processed,
	 * it is removed from the Queue and added to PassedActionMoments.
	 */
	public class ActionMomentHandlerModel
	{
		/// <summary>
		/// Empty delegates let Invoke run without null checks.
		/// </summary>
		public event Action<ActionMoment> OnActionMomentCreated = delegate(ActionMoment actionMoment) {};
		public event Action<ActionMoment, ActionMoment> OnActionMomentRemoved = delegate(ActionMoment removedActionMoment, ActionMoment nextActionMoment) {};
		public event Action<ActionMoment> OnActionMomentCollision = delegate(ActionMoment actionMoment) {};
		
		private Queue<ActionMoment> _upcomingActionMoments = new Queue<ActionMoment>();
		List<ActionMoment> PassedActionMoments = new List<ActionMoment> ();
		
		public GearShiftBalanceData GearShiftConfig { get; set; }
		public float WorldPositionStart { get; set; }
		public float WorldPositionDestination { get; set; }

		public int ActiveActionMomentsCount
		{
			get { return UpcomingActionMoments.Count; }
		}
		
		public int PassedActionMomentsCount
		{
			get { return PassedActionMoments.Count; }
		}
		
		public ActionMoment NextActionMoment
		{
			get 
			{ 
				if(UpcomingActionMoments.Count > 0)
				{
					return UpcomingActionMoments.Peek();
				}
				else
				{
					return null;
				}
			}
		}
		
		public ActionMoment LastActionMoment
		{
			get 
			{ 
				return PassedActionMoments.Count <= 0 ? null : PassedActionMoments.Last(); 
			}
		}
		
		public List<GearShiftTiming> AchievedTimings
		{
			get
			{
				var timings = new List<GearShiftTiming>();
				for (int i = 0; i < PassedActionMoments.Count; i++)
				{
					timings.Add(PassedActionMoments[i].AchievedTiming);
				}
				return timings;
			}
		}

	
		/**
		 * Queue with ActionMoments used and handled by ActionMomentHandler.
		 */
		public Queue<ActionMoment> UpcomingActionMoments
		{ 
			get
			{ 
				return _upcomingActionMoments; 
			}
			private set
			{ 
				_upcomingActionMoments = value; 
			}
		}

		public bool DidReachEndOfActionMomentStreak ()
		{
			return UpcomingActionMoments.Count == 0;
		}

		public void MoveOnToNextActionMoment ()
		{
			// Dequeue throws on an empty queue, so callers check DidReachEndOfActionMomentStreak
			// first.
			ActionMoment removedActionMoment = UpcomingActionMoments.Dequeue();
			PassedActionMoments.Add (removedActionMoment);

			ActionMomentReached (removedActionMoment);
			
			ActionMoment nextActionMoment;

			if(ActiveActionMomentsCount > 0)
			{
				nextActionMoment = UpcomingActionMoments.Peek ();
			}
			else
			{
				// After the last moment, listeners receive a placeholder with IsEmpty set instead
				// of null.
				nextActionMoment = new ActionMoment();
				nextActionMoment.IsEmpty = true;
			}
			
			OnActionMomentRemoved.Invoke (removedActionMoment, nextActionMoment);
		}
		
		/// <summary>
		/// This returns the live queue. Enqueueing or dequeueing while it is enumerated throws.
		/// </summary>
		public IEnumerable<ActionMoment> GetAllActiveActionMoments ()
		{
			return UpcomingActionMoments;
		}

		/**
		 * Fires the collision event once for each reached ActionMoment.
		 */
		private void ActionMomentReached(ActionMoment actionMoment)
		{
			// The Collided flag limits the collision event to once per moment.
			if (!actionMoment.Collided)
			{
				OnActionMomentCollision.Invoke(actionMoment);
			}
			actionMoment.Collided = true;
		}
		
		public void AddActiveActionMoment (ActionMoment actionMoment)
		{
			UpcomingActionMoments.Enqueue (actionMoment);
			OnActionMomentCreated.Invoke (actionMoment);
		}
		
		/**
		 * Returns the distance between the prev. and the next ActionMoment. The Sign-Call
		 * ensures a positive distance for both reversed trains (play as customer, entering from the left)
		 * and consistency of values across the entire project.
		 */
		public float GetWorldDistanceBetweenPreviousAndNextActionMoment ()
		{
			// calc the world position of the action moment
			float nextActionMomentPosition = GetWorldPositionNextActionMoment ();
			
			// direction from the start to the destination
			float prevActionMomentPosition = Mathf.Sign(WorldPositionDestination-WorldPositionStart);
			ActionMoment lastActionMoment = LastActionMoment;
			float prevActionMomentWorldPosition;
			if (lastActionMoment != null)
			{
				ActionMoment prevActionMoment = lastActionMoment;
				prevActionMomentWorldPosition = prevActionMoment.SpawnPosition.z;
			}
			// if no prev action moment exists, assume the action moment is placed at the start pos
			else
			{
				// Before any moment is passed, the start position stands in for the previous
				// moment.
				prevActionMomentWorldPosition = WorldPositionStart;
			}
			
			// Example: start 0, destination -100, previous z -20, next z -50 gives (-50 + 20) * -1
			// = 30.
			float distance = (nextActionMomentPosition - prevActionMomentWorldPosition) * prevActionMomentPosition;
			
			return distance;
		}
		
		/**
		 * Returns the world position of the next ActionMoment. If none exists, the destination position is returned.
		 */
		public float GetWorldPositionNextActionMoment ()
		{
			float worldPositionNextActionMoment;
			ActionMoment actionMoment = NextActionMoment;
			if (actionMoment == null)
			{
				worldPositionNextActionMoment = WorldPositionDestination;
			}
			else
			{
				worldPositionNextActionMoment = actionMoment.SpawnPosition.z;
			}

			return worldPositionNextActionMoment;
		}
	}
}
