/*
 * Stores a timing that can be set only once: the first assignment to EntryTiming sticks, later
 * ones are ignored, and IsTimingSet reports whether it has been set.
 */
namespace Crashers{

	public class InputLagCalibrationEntry
	{
		private bool m_isTimingSet = false;
		private float m_entryTiming = 0;

		public bool IsTimingSet 
		{
			get { return m_isTimingSet; }
		}

		public float EntryTiming 
		{
			get { return m_entryTiming; }
			set { 
				if (m_isTimingSet)
				{
					return;
				}
				m_entryTiming = value;
				m_isTimingSet = true; 
			}
		}
	}
}
