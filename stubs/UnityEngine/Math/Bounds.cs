// Stand-in for Unity (UnityEngine): Bounds, an axis-aligned box by centre and extents (half its size).
using System.Runtime.Serialization;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		[IgnoreDataMember]
		public Vector3 size
		{
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		/// <summary>
		/// There is no min here, unlike Unity's Bounds.
		/// </summary>
		[IgnoreDataMember]
		public Vector3 max { get { return center + extents; } }

		public override string ToString()
		{
			return "Center: " + center + ", Extents: " + extents;
		}
	}
}
