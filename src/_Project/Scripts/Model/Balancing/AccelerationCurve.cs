/*
 * Serializable curve that turns an input clamped to 0..1 into a value.
 */
using UnityEngine;

namespace Crashers
{
	[System.Serializable]
	public class AccelerationCurve
	{
		public float Damping;
		public float Offset;
		public float Height;

		public AccelerationCurve()
		{
		}

		public AccelerationCurve(AccelerationCurve other)
		{
			Damping = other.Damping;
			Offset = other.Offset;
			Height = other.Height;
		}

		/// <summary>
		/// Example: Damping 2, Offset 0, Height 1, x 0.25 gives 2/0.5+1 = 5. When x+Offset is 0,
		/// float division returns infinity.
		/// </summary>
		public float Evaluate(float x)
		{
			x = Mathf.Clamp01(x);
			return Damping/Mathf.Sqrt(x + Offset) + Height;
		}
	}

}
