// Stand-in for Unity (UnityEngine): Keyframe, a key of an AnimationCurve (time, value, and the slopes either side).
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Keyframe, this has no weights.
	/// </summary>
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}
}
