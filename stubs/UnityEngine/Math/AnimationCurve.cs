// Stand-in for Unity (UnityEngine): AnimationCurve, keys joined by cubic Hermite segments from their tangents, as Unity
// evaluates them; before the first key and after the last the curve holds the end value.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve() { }

		// A sorted copy of the keys; setting sorts them by time.
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		[IgnoreDataMember]
		public int length { get { return m_Keys.Count; } }

		// Adds a key with smooth tangents (the slope through its neighbours); -1 when a key has that time already.
		public int AddKey(float time, float value)
		{
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < time) index++;
			if (index < m_Keys.Count && m_Keys[index].time == time) return -1;
			Keyframe key = new Keyframe(time, value);
			Keyframe before = index > 0 ? m_Keys[index - 1] : key;
			Keyframe after = index < m_Keys.Count ? m_Keys[index] : key;
			if (after.time > before.time)
			{
				key.inTangent = key.outTangent = (after.value - before.value) / (after.time - before.time);
			}
			m_Keys.Insert(index, key);
			return index;
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0) return 0f;
			// The ends always clamp here. Unity's curve also has preWrapMode, postWrapMode and
			// weighted tangents, which this stub lacks.
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[count - 1].time) return m_Keys[count - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1];
			Keyframe k1 = m_Keys[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value
				+ (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value
				+ (s3 - s2) * dt * k1.inTangent;
		}
	}
}
