/*
 * Pairs a start and an end value of any type T.
 */
namespace Happy.Utils
{
	public struct Interval<T>
	{
		public T start;
		public T end;

		public Interval(T start, T end)
		{
			this.start = start;
			this.end = end;
		}
	}
}
