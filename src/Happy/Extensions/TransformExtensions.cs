using UnityEngine;

namespace Happy.Extensions
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Freezes (or frees) the rigidbodies on the transform, and on its children if asked (inactive ones too if asked):
		/// a frozen body is kinematic and at rest, so physics no longer moves the object.
		/// </summary>
		public static void Freeze(this Transform transform, bool freeze, bool includeChildren = true, bool includeInactive = false)
		{
			Rigidbody[] bodies = includeChildren ? transform.GetComponentsInChildren<Rigidbody>(includeInactive) : transform.GetComponents<Rigidbody>();
			foreach (Rigidbody body in bodies)
			{
				body.isKinematic = freeze;
				if (freeze)
				{
					body.velocity = Vector3.zero;
					body.angularVelocity = Vector3.zero;
				}
			}
		}

		/// <summary>
		/// Moves the transform along its parent's x axis to the given local x, keeping y and z.
		/// </summary>
		public static void SetLocalX(this Transform transform, float x)
		{
			Vector3 position = transform.localPosition;
			position.x = x;
			transform.localPosition = position;
		}
	}
}
