// Stand-in for Unity (UnityEngine): no physics engine. Rigidbodies and colliders keep the values set on them;
// raycasts hit nothing; no collision is ever reported. Layers: Unity's built-in ones, and the project's own
// numbered from 8 in the order they are first asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 centerOfMass { get; set; }
		public Vector3 inertiaTensor { get; set; } = Vector3.one;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		/// <summary>
		/// Moves the transform at once, while Unity's MovePosition applies the move during the next
		/// physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void AddForce(Vector3 force) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { }
	}

	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
	}

	public class WheelCollider : Collider
	{
		public float motorTorque { get; set; }
		public float steerAngle { get; set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider?.gameObject; } }
		public Transform transform { get { return collider?.transform; } }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
	}

	public struct LayerMask
	{
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			// A name not yet known is added as a new layer here, while Unity returns -1 for a
			// layer the project does not define. No 32-layer limit is kept.
			if (!layers.Contains(layerName)) layers.Add(layerName);
			return layers.IndexOf(layerName);
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		public static void IgnoreLayerCollision(int layer1, int layer2) { }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
	}
}
