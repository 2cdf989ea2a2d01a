using Happy.Utils;

namespace Happy.Extensions
{
	public static class FloatExtensions
	{
		/// <summary>
		/// Maps the value linearly from the range [fromMin, fromMax] to [toMin, toMax] (not clamped).
		/// </summary>
		public static float Remap(this float value, float fromMin, float fromMax, float toMin, float toMax)
		{
			return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
		}

		/// <summary>
		/// Maps the value linearly from the interval from to the interval to (not clamped).
		/// </summary>
		public static float Remap(this float value, Interval<float> from, Interval<float> to)
		{
			return value.Remap(from.start, from.end, to.start, to.end);
		}

		/// <summary>
		/// The value kept inside the interval.
		/// </summary>
		public static float Clamp(this float value, Interval<float> interval)
		{
			return value < interval.start ? interval.start : (value > interval.end ? interval.end : value);
		}
	}
}
