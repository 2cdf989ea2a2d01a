// Stand-in for Unity (UnityEngine): Random, one seeded System.Random for the whole game (seed 0 at start, so runs repeat;
// InitState reseeds).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random(0);

		public static void InitState(int seed) { generator = new System.Random(seed); }

		// 0..1, both ends included.
		public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

		// min..max, both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min..max-1 (max excluded); min when max <= min.
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
	}
}
