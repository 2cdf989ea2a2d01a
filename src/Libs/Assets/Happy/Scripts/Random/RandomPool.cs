/*
 * Weighted random choice over a dictionary of elements, each with a weight and a decay factor.
 * CalculateRandomList turns the positive weights into parallel lists of elements and cumulative
 * normalized probabilities. A pick finds the first cumulative value at or above a number in [0,1).
 * The picked element's weight is then multiplied by (1 − decay), and it can optionally be removed.
 * Element order follows dictionary enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Happy.Random{

	public struct RandomElementData {
		public RandomElementData(float probability, float decay){
			_probability = probability;
			_decay = decay;
		}
		public float _probability;
		public float _decay;
	}

	public class RandomPool<T> : IRandomPool<T>{
		private IRandomNumberGenerator m_random;

		public RandomPool(IRandomNumberGenerator random){
			m_random = random;
		}

		public RandomPool(IRandomNumberGenerator random, Dictionary<T, RandomElementData> pool){
			m_random = random;
			InitPool(pool);
		}

		/// <summary>
		/// Plain weights get a decay of 0, so their chances never shrink between picks.
		/// </summary>
		public RandomPool(IRandomNumberGenerator random, Dictionary<T, float> pool){
			m_random = random;
			var datapool = new Dictionary<T, RandomElementData>();
			foreach(var element in pool) {
				datapool.Add(element.Key, new RandomElementData(element.Value, 0f));
			}
			InitPool(datapool);
		}
		
		private Dictionary<T, RandomElementData> m_aPool = new Dictionary<T, RandomElementData> ();
		private List<T> m_aSortedElements = new List<T> ();
		private List<RandomElementData> m_aSortedProbabilites = new List<RandomElementData> ();
		private bool m_bAllElementsCanBeZero;
		public int Count {
			get {
				return m_aPool.Count;
			}
		}

		public bool AllElementsCanBeZero {
			get {
				return m_bAllElementsCanBeZero;
			}
			set {
				m_bAllElementsCanBeZero = value;
			}
		}


		/// <summary>
		/// Adding an existing element overwrites its weight and decay instead of adding a
		/// duplicate; the cumulative lists are rebuilt on every change.
		/// </summary>
		public void AddElement(T element, float probability, float decay){
			if (!m_aPool.ContainsKey (element)) {
				m_aPool.Add (element, new RandomElementData(probability, decay));
			} 
			else {
				m_aPool[element] = new RandomElementData(probability, decay);
			}
			CalculateRandomList ();
		}

		public void AddElement(T element, float probability){
			AddElement (element, probability, 0f);
		}

		/// <summary>
		/// Removing an absent element only logs a Unity warning.
		/// </summary>
		public void RemoveElement(T element){
			if (m_aPool.ContainsKey (element)) {
				m_aPool.Remove (element);
				CalculateRandomList ();
			} else {
                UnityEngine.Debug.LogWarning("Try to remove not existing element: " + element.ToString () + " from RandomPool!");
			}
		}

        public T GetRandomElement ()
        {
            return GetRandomElement(false);
        }

		public T GetRandomElement(bool removeElementAfterWards)
        {
			//get a random value between 0 and 1
			float chosenValue = m_random.Float(0f,1f);
			T element = GetChosenElement(chosenValue, removeElementAfterWards);

			return element;
		}

		public T GetChosenElement(float number){ 
			return GetChosenElement(number, false);
		}

		/// <summary>
		/// Rebuilds first so that decay applied by earlier picks is reflected. Example: weights A=1
		/// and B=3 give cumulative values 0.25 and 1.0; number 0.3 stops at index 1 and returns B.
		/// </summary>
		public T GetChosenElement(float number, bool removeElementAfterwards){
			CalculateRandomList ();
			int index = 0;
			for (; index < m_aSortedProbabilites.Count; index++) {
				RandomElementData probability = m_aSortedProbabilites [index];
				if (probability._probability >= number) {
					break;
				}
			}

			// Reached when no element has a positive weight, or when number exceeds the last
			// cumulative value (for example, through float rounding); the caller then gets
			// default(T).
			if (index >= m_aSortedElements.Count) {
				return default(T);
			}

			T element = m_aSortedElements [index];
			RandomElementData randomElementData = default(RandomElementData);

			if (m_aPool.TryGetValue(element,out randomElementData)){
				// Example: decay 0.5 turns B's weight 3 into 1.5; decay 1 makes it 0, which drops
				// B from the next rebuild.
				randomElementData._probability *= (1f - randomElementData._decay);
				m_aPool[element] = randomElementData;
			}

			if (removeElementAfterwards) {
				RemoveElement(element);
			}

			return element;
		}

		private void InitPool(Dictionary<T, RandomElementData> pool){
			m_aPool = new Dictionary<T, RandomElementData>();
			foreach(var element in pool){
				m_aPool.Add (element.Key, element.Value);
			}
			CalculateRandomList ();
		}

		private void CalculateRandomList(){
			m_aSortedElements.Clear ();
			m_aSortedProbabilites.Clear();
            foreach (var element in m_aPool)
            {
                RandomElementData elementValue = element.Value;
                // Elements with zero or negative weight stay in the pool but can never be chosen.
                if (elementValue._probability > 0.0f)
                {
                    m_aSortedProbabilites.Add(element.Value);
                    m_aSortedElements.Add(element.Key);
                }
            }

			float sum = 0f;
			foreach (RandomElementData probability in m_aSortedProbabilites) {
				sum += probability._probability;
			}

			float factor = 1f;
			float offset = 0f;
			if (sum > 0f) {
				factor = factor / sum;
			} else {
				offset = AllElementsCanBeZero?0:1;
			}

			var lastProbability = new RandomElementData(0f, 0f);
			// Each entry becomes its normalized weight plus all earlier ones, so the last value is
			// 1 up to float rounding.
			for (int index = 0; index < m_aSortedProbabilites.Count; index++) {
				RandomElementData probability = m_aSortedProbabilites [index];
				probability._probability *= factor;
				probability._probability += offset;
				probability._probability += lastProbability._probability;

				m_aSortedProbabilites[index] = probability;
				lastProbability = m_aSortedProbabilites [index];

			}
		}

	}

	/// <summary>
	/// Builds pools that all share the generator injected here, so seeding that generator affects
	/// every pool it makes.
	/// </summary>
	public class RandomPoolFactory : IRandomPoolFactory {

		private IRandomNumberGenerator m_random;

		public RandomPoolFactory(IRandomNumberGenerator random){
			m_random = random;	
		}

		public IRandomPool<T> CreateRandomPool<T>(){
			return new RandomPool<T>(m_random);
		}

		public IRandomPool<T> CreateRandomPool<T>(Dictionary<T, float> probabilities){
			return new RandomPool<T>(m_random, probabilities);
		}
	}
}
