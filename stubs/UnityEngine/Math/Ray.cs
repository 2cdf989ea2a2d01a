// Stand-in for Unity (UnityEngine): Ray, an origin and a unit direction (screen point to world).
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public override string ToString()
		{
			return "Origin: " + origin + ", Dir: " + direction;
		}
	}
}
