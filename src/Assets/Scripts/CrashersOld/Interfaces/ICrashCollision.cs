/*
 * Collision info filled either from crash data or from a Unity collision, exposing a contact
 * point, collider names and the contacts on a layer.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Crashers
{
	public interface ICrashCollision
	{
		void SetupFromData(CrashCollisionData collisionData);

		void SetupFromCollision(Collision collision);

		Vector3 ContactPoint { get; }

		string ThisColliderName { get; }

		string OtherColliderName { get; }

		List<Vector3> GetContactsOnLayer(string layer);
	}
}
