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
	}
}
