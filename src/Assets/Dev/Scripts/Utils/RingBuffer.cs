/*
 * Keeps the latest items up to a fixed capacity and overwrites the oldest once full. Logical index
 * 0 is the oldest item, mapped onto the backing list from m_start modulo capacity. The nested
 * enumerator reads indices 0 to Count-1 through the indexer, oldest first.
 */
using System.Collections.Generic;
using System.Collections;

namespace Happy.Utils
{
	public class RingBuffer<T> : IEnumerable<T>
	{
		public class Enumerator : IEnumerator<T>
		{
			private RingBuffer<T> m_ringBuffer;
			private int m_currentIndex;

			public Enumerator(RingBuffer<T> ringBuffer)
			{
				m_ringBuffer = ringBuffer;
				m_currentIndex = -1;
			}

			object IEnumerator.Current {
				get {
					return m_ringBuffer[m_currentIndex];
				}
			}

			public T Current {
				get {
					return m_ringBuffer[m_currentIndex];
				}
			}

			public bool MoveNext()
			{
				m_currentIndex++;
				return m_currentIndex < m_ringBuffer.Count;
			}

			public void Reset()
			{
				m_currentIndex = -1;
			}

			public void Dispose()
			{
				// nothing to do
			}
		}

		private int m_capacity;
		private List<T> m_items;
		private int m_start;
		private int m_count;

		public RingBuffer(int capacity) 
		{
			m_capacity = capacity;
			// Pre-filled with defaults because Add writes through the List indexer, which only
			// accepts indices that already exist.
			m_items = new List<T>(capacity);
			for (int i = 0; i < capacity; i++) {
				m_items.Add(default(T));
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}

		public int Count {
			get {
				return m_count;
			}
		}

		public void Add(T item)
		{
			// When full, slot (m_start + capacity) % capacity equals m_start, so the oldest item
			// is replaced; e.g. capacity 3 holding a,b,c: adding d overwrites a, m_start becomes
			// 1, and this[0] then reads b.
			m_items[TranslateIndex(m_count)] = item;
			if (m_count < m_capacity) {
				m_count++;
			} else {
				m_start++;
			}
		}

		public T this[int index] {
			get {
				return m_items[TranslateIndex(index)];
			}
			set {
				m_items[TranslateIndex(index)] = value;
			}
		}

		private int TranslateIndex(int index)
		{
			return (m_start + index) % m_capacity;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return new Enumerator(this);
		}
	}
}
