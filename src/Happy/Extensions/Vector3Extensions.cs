using UnityEngine;

namespace Happy.Extensions
{
	public static class Vector3Extensions
	{
		/// <summary>
		/// The vector with its z replaced.
		/// </summary>
		public static Vector3 SetZ(this Vector3 vector, float z)
		{
			return new Vector3(vector.x, vector.y, z);
		}
	}
}
