/*
 * Keeps named UI_Timers and advances all of them on every Zenject tick by unscaled frame time, so
 * a zero time scale doesn't stop them. The list drives iteration and the dictionary maps ids to
 * the same instances; AddTimer, RemoveTimer and ClearTimers change both together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class UI_TimerHandler : ITickable
	{
		private List<UI_Timer> m_timers = new List<UI_Timer> ();
		private Dictionary<string, UI_Timer> m_timersById = new Dictionary<string, UI_Timer>();

		public float GetRemainingSeconds(string timerId)
		{
			if(!m_timersById.ContainsKey(timerId))
			{
				Debug.LogWarning("A timer with the id " + timerId + " has not been added to the timer handler.");
				// -1 marks an unknown id. Finished timers stay registered and report 0 until
				// removed.
				return -1;
			}
			
			UI_Timer timer = m_timersById[timerId];
			return timer.RemainingTime;
		}
		
		public void AddTimer(string timerId, float durationInSeconds, Action actionToExecuteOnCompletion = null)
		{
			// A duplicate id keeps the existing timer and drops the new duration and action.
			if(m_timersById.ContainsKey(timerId))
			{
				Debug.LogWarning("A timer with the id " + timerId + " has already been added to the timer handler.");
				return;
			}

			UI_Timer newTimer = new UI_Timer(durationInSeconds, actionToExecuteOnCompletion);
			
			m_timers.Add(newTimer);
			m_timersById.Add(timerId, newTimer);
		}
		
		public void RemoveTimer(string timerId)
		{
			if(!m_timersById.ContainsKey(timerId))
			{
				return;
			}
			
			UI_Timer timer = m_timersById[timerId];
			
			m_timers.Remove(timer);
			m_timersById.Remove(timerId);
		}
		
		public void ClearTimers()
		{
			m_timers.Clear();
			m_timersById.Clear();
		}
		
		public void Tick()
		{
			// Completion actions run inside this loop, so they must not add or remove timers,
			// which would change the list while it is being enumerated.
			foreach(UI_Timer timer in m_timers)
			{
				timer.Update(Time.unscaledDeltaTime);
			}
		}
	}
}
