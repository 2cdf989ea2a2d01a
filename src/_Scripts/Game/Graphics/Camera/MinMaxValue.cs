namespace Crashers
{
	/// <summary>
	/// A balance value given from its minimum to its maximum in five steps (Values, by ValueType); _ValueType is
	/// the step in use, which the crash setup test scene switches to try the values out.
	/// </summary>
	[System.Serializable]
	public class MinMaxValue
	{
		public enum ValueType
		{
			Min,
			Low,
			Medium,
			High,
			Max
		}

		public static ValueType _ValueType = ValueType.Medium;

		public float[] Values;

		public MinMaxValue()
		{
			Values = new float[5];
		}

		public MinMaxValue(float min, float low, float medium, float high, float max)
		{
			Values = new float[] { min, low, medium, high, max };
		}

		public static MinMaxValue GetEmpty()
		{
			return new MinMaxValue();
		}
	}
}
