/*
 * Keeps one process-wide System.Random, created lazily on first use. A seed of 0 means no seed has
 * been chosen, and Init then picks one from 10000000 to 999999998. SetSeed and ResetSeed clear the
 * generator first, because Init(int) only builds a generator when none exists. GetSeed reports the
 * seed in use, or 0 before any roll or seeding.
 */
using System;

namespace Happy.Random {

	public static class RandomGenerator {

		private static int m_iSeed;
		
		private static System.Random m_oRandomGenerator;
		private static int m_iRollCount;
		
		static RandomGenerator()
		{
		}
	
		private static void Init()
		{
			// Init with random seed
			if (m_iSeed == 0)
			{
				System.Random rand = new System.Random();
				m_iSeed = rand.Next(10000000, 999999999);
			}
			
			Init(m_iSeed);
		}
		
		public static int GetSeed() 
		{
			return m_iSeed;
		}
	
		/// <summary>
		/// Stores the seed but leaves an existing generator alone, so callers must null it first to
		/// apply a new seed.
		/// </summary>
		private static void Init(int iSeed)
		{
			m_iSeed = iSeed;
			if (m_oRandomGenerator == null)
			{
				m_oRandomGenerator = new System.Random(iSeed);
			}
		}
		
		public static void SetSeed(int seed)
		{
			m_iSeed = 0;
			m_oRandomGenerator = null;
			Init(seed);
		}
	
		/// <summary>
		/// Resets the seed to a new random value.
		/// </summary>
		/// <returns>The new value of the seed.</returns>
		public static int ResetSeed()
		{
			m_iSeed = 0;
			m_oRandomGenerator = null;
			// Init with m_iSeed at 0 chooses a fresh random seed, which is returned so a run can
			// be replayed through SetSeed.
			Init();
			
			return m_iSeed;
		}
		
		public static int GetRandomNumber(int min, int max) 
		{
			if (m_oRandomGenerator == null)
				Init();
				
			m_iRollCount++;
			int iRand = m_oRandomGenerator.Next(min, max);
			
			return iRand;
		}
	}
}
