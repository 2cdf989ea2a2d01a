/*
 * Hand-built collision description that CrashCollision can be constructed from. It holds collider
 * names, speed and contact points tagged with layer indices resolved from layer names through
 * LayerMask.NameToLayer.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Crashers {
	public class CrashCollisionData
	{
		public string ThisColliderName;
		public string OtherColliderName;
		public float VelocityMagnitude;
		public List<KeyValuePair<int,Vector3>> ContactPoints;

		public CrashCollisionData (string thisColliderName, string otherColliderName)
		{
			ThisColliderName = thisColliderName;
			OtherColliderName = otherColliderName;
			ContactPoints = new List<KeyValuePair<int, Vector3>> ();
		}

		public void AddContactPointOnLayer (string layerName, Vector3 point)
		{
			int otherLayer = LayerMask.NameToLayer (layerName);

			ContactPoints.Add (new KeyValuePair<int, Vector3> (otherLayer, point));
		}

	}
}
