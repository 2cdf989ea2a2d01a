namespace Crashers
{
	/// <summary>
	/// A balance value of the crash camera given from its minimum to its maximum (five steps, see ValueType);
	/// _ValueType is the step a test scene looks at.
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

		public float Min;
		public float Low;
		public float Medium;
		public float High;
		public float Max;

		public MinMaxValue(float min, float low, float medium, float high, float max)
		{
			Min = min;
			Low = low;
			Medium = medium;
			High = high;
			Max = max;
		}

		public static MinMaxValue GetEmpty()
		{
			return new MinMaxValue(0f, 0f, 0f, 0f, 0f);
		}
	}
}
