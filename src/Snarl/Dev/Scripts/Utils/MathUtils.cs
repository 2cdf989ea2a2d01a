/*
 * Component-wise helpers for signs, quaternion differences and tangents through three consecutive
 * samples.
 */
using UnityEngine;

namespace Happy.Utils
{
	public class MathUtils
	{
		public static float Sign(float f)
		{
			return f < 0 ? -1 : f > 0 ? 1 : 0;
		}

		public static int Sign(int i)
		{
			return i < 0 ? -1 : i > 0 ? 1 : 0;
		}

		public static Quaternion QuaternionDifference(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		}

		public static Quaternion ComputeTangent(Quaternion prev, Quaternion cur, Quaternion next)
		{
			// Each component equals (next - prev) / 2, the average of the incoming and outgoing
			// deltas; the result is not normalized.
			return new Quaternion(
				(cur.x - prev.x + (next.x - cur.x)) * 0.5f,
				(cur.y - prev.y + (next.y - cur.y)) * 0.5f,
				(cur.z - prev.z + (next.z - cur.z)) * 0.5f,
				(cur.w - prev.w + (next.w - cur.w)) * 0.5f
			);
		}

		public static Vector2 ComputeTangent(Vector3 prev, Vector3 cur, Vector3 next)
		{
			// Averages the two deltas; the Vector3 result is implicitly converted to Vector2,
			// which drops z.
			return Vector3.Lerp(cur - prev, next - cur, 0.5f);
		}
	}
}
