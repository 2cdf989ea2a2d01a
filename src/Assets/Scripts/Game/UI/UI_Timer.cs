/*
 * Accumulates elapsed time toward a fixed duration as callers feed in deltas, and runs an optional
 * action once when the duration is reached.
 */
using System;
using Zenject;

namespace Crashers
{
	public class UI_Timer
	{
		private float m_timer;
		private Action m_actionToExecuteOnCompletion;

		public float Duration { get; private set; }
		public float Time { get { return m_timer; } }
		public float RemainingTime { get { return Duration - m_timer; } }
		public bool IsReady { get { return m_timer >= Duration; } }

		public UI_Timer(float duration, Action actionToExecuteOnCompletion = null)
		{
			m_timer = 0;
			Duration = duration;
			m_actionToExecuteOnCompletion = actionToExecuteOnCompletion;
		}

		/// <summary>
		/// Time is clamped to Duration and the action fires once; later calls do nothing. E.g.
		/// duration 2 fed 1.5 then 1.0 ends at 2, not 2.5. With a duration of 0 or less the timer
		/// is ready at once and the action never runs.
		/// </summary>
		public void Update(float time)
		{
			if(m_timer < Duration)
			{
				m_timer += time;
				if(m_timer >= Duration)
				{
					m_timer = Duration;
					if(m_actionToExecuteOnCompletion != null)
					{
						m_actionToExecuteOnCompletion();
					}
				}
			}
		}
	}
}
