/*
 * Reduces one collision, taken from either a Unity Collision or a CrashCollisionData, to the first
 * contact's point, both collider names and the relative speed. It also keeps every contact point
 * grouped by layer index. Both constructors fill the same fields, and the layer queries then read
 * the grouped points.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Crashers {
	// Collision -> Data -> CrashCollision

	public class CrashCollision : ICrashCollision
	{
		private const string LOG_TAG = "CrashCollision";

		/// <summary>
		/// Contact points keyed by layer index, filled once by whichever setup method runs.
		/// </summary>
		Dictionary<int,List<Vector3>> ContactPointsPerLayer;

		public CrashCollision (CrashCollisionData data)
		{
			SetupFromData (data);
		}

		public CrashCollision(Collision collision) {
			SetupFromCollision(collision);
		}

		private Vector3 _contactPoint { get; set; }
		public Vector3 ContactPoint {
			get { 
				return _contactPoint; 
			}
		}

		private string _thisColliderName { get; set; }
		public string ThisColliderName {
			get { 
				return _thisColliderName; 
			}
		}

		private string _otherColliderName { get; set; }
		public string OtherColliderName {
			get {
				return _otherColliderName; 
			}
		}

		private float _velocityMagnitude { get; set; }
		public float VelocityMagnitude {
			get { 
				return _velocityMagnitude; 
			}
		}

		/// <summary>
		/// The single-point fields come from the first entry, so an empty ContactPoints list
		/// throws.
		/// </summary>
		public void SetupFromData(CrashCollisionData data) {
			_contactPoint = data.ContactPoints[0].Value;
			_thisColliderName = data.ThisColliderName;
			_otherColliderName = data.OtherColliderName;
			_velocityMagnitude = data.VelocityMagnitude;

			ContactPointsPerLayer = new Dictionary<int,List<Vector3>> ();
			FillContactPointDictionary (data.ContactPoints);
		}

		/// <summary>
		/// The scalar fields come from contacts[0], so a collision with no contacts throws. Each
		/// contact is grouped under its other collider's layer.
		/// </summary>
		public void SetupFromCollision(Collision collision) {
			_contactPoint = collision.contacts[0].point;
			_thisColliderName = collision.contacts [0].thisCollider.name;
			_otherColliderName = collision.contacts [0].otherCollider.name;
			_velocityMagnitude = collision.relativeVelocity.magnitude;

			ContactPointsPerLayer = new Dictionary<int,List<Vector3>> ();
			FillContactPointDictionary (collision.contacts);
		}

		/// <summary>
		/// Converts Unity contacts into layer/point pairs so both setup paths share the same
		/// grouping code.
		/// </summary>
		private void FillContactPointDictionary (ContactPoint[] contactPoints)
		{
			List<KeyValuePair<int,Vector3>> dataContactPoints = new List<KeyValuePair<int, Vector3>> ();

			foreach(ContactPoint contactPoint in contactPoints) {
				dataContactPoints.Add (new KeyValuePair<int, Vector3> (contactPoint.otherCollider.gameObject.layer, contactPoint.point));
			}

			FillContactPointDictionary (dataContactPoints);
		}

		/// <summary>
		/// Creates a list the first time a layer appears and appends points in input order, keeping
		/// duplicates.
		/// </summary>
		private void FillContactPointDictionary (List<KeyValuePair<int,Vector3>> contactPointList)
		{
			foreach (KeyValuePair<int,Vector3> contactPair in contactPointList) {
				if (!ContactPointsPerLayer.ContainsKey (contactPair.Key)) {
					ContactPointsPerLayer.Add (contactPair.Key, new List<Vector3> ());
				}
				ContactPointsPerLayer [contactPair.Key].Add (contactPair.Value);
			}
		}

		/// <summary>
		/// Returns the stored list itself, not a copy, so a caller that changes it changes this
		/// collision. NameToLayer gives -1 for an undefined name, and a layer with no points yields
		/// a new empty list.
		/// </summary>
		public List<Vector3> GetContactsOnLayer (string layerName)
		{
			int landscapeLayer = LayerMask.NameToLayer (layerName);

			if (ContactPointsPerLayer.ContainsKey (landscapeLayer)) {
				return ContactPointsPerLayer [landscapeLayer];
			}

			return new List<Vector3> ();
		}

		/// <summary>
		/// Collects the points of every other layer into a new list, in dictionary enumeration
		/// order.
		/// </summary>
		public List<Vector3> GetContactsExceptLayer (string layerName)
		{
			List<Vector3> contactList = new List<Vector3> ();
			int layerToFilter = LayerMask.NameToLayer (layerName);

			foreach (KeyValuePair<int,List<Vector3>> keyValuePair in ContactPointsPerLayer) {
				if (!keyValuePair.Key.Equals (layerToFilter)) {
					ConcatVectorLists (contactList, keyValuePair.Value);
				}
			}

			return contactList;
		}

		private void ConcatVectorLists (List<Vector3> resultList, List<Vector3> listToConcat)
		{
			foreach (Vector3 vector in listToConcat) {
				resultList.Add (vector);
			}
		}
	}
}
