/*
 * Hands out reusable objects from two collections: a queue of idle objects and a list of objects
 * currently lent out. The constructor fills the queue to the prefab's MinPoolSize through the
 * instantiator. Instantiate reuses an idle object first, creates a new one while the total is
 * below MaxPoolSize, and otherwise lets the subclass decide. Release moves an object back to the
 * idle queue and, for GameObject pools, re-parents it under the pool root. Dispose returns every
 * active object, then disposes all idle objects and finally the instantiator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Happy.Feedback_;

namespace Happy.PoolingSystem.Internal {

	public abstract class Pool : IDisposable, IPool {

		private IPoolableObject Prefab;
		private IPoolObjectInstantiator Instantiator;


		protected Queue<IPoolableObject> InactiveObjects;
		protected List<IPoolableObject> ActiveObjects;

		/// <summary>
		/// Called only when no idle object is queued and Count has reached Capacity; the subclass
		/// chooses what to return or throw.
		/// </summary>
		protected abstract IPoolableObject InstantiateWhenPoolIsEmpty();

		private string LOG_TAG = "Pool(uninitialized)";

		public Pool(IPoolableObject prefab, IPoolObjectInstantiator instantiator) {
			LOG_TAG = "Pool(" + prefab.GetType().Name + ")";

			Prefab = prefab;
			Instantiator = instantiator;
			InactiveObjects = new Queue<IPoolableObject>(Prefab.MinPoolSize);
			ActiveObjects = new List<IPoolableObject>(Prefab.MinPoolSize);
			// Each created object is enqueued as idle, so a new pool starts with Count equal to
			// MinPoolSize and ActiveCount zero.
			GrowPool(Prefab.MinPoolSize);
		}

		public string Id {
			get {
				return Prefab.Id;
			}
		}

		public int Count {
			get {
				// Counts every object the pool has created, lent out or not, which is what
				// Instantiate compares against Capacity.
				return InactiveObjects.Count + ActiveObjects.Count;
			}
		}

		public int Capacity {
			get {
				return Prefab.MaxPoolSize;
			}
		}

		public int ActiveCount {
			get {
				return ActiveObjects.Count;
			}
		}

		public Type PrefabType {
			get {
				return Prefab.GetType();
			}
		}

		public bool ObjectsOwnedByPool {
			get {
				return Prefab.IsOwnedByPool();
			}
		}

		public IPoolableObject Instantiate(Type ownerClass) {
			var poolableObject = Instantiate();
			poolableObject.OwnerClass = ownerClass;
			return poolableObject;
		}

		private IPoolableObject Instantiate() {
			if (InactiveObjects.Count > 0) {
				return ActivateInactiveObject();
			} else {
				// Example: Capacity 10 with 10 objects all lent out skips creation and falls
				// through to InstantiateWhenPoolIsEmpty.
				if (Count < Capacity) {
					CreateNewObject();
					// CreateNewObject has just enqueued into an empty queue, so this dequeues
					// exactly the new object.
					return ActivateInactiveObject();
				} else {
					return InstantiateWhenPoolIsEmpty();
				}
			}
		}

		public void Release(IPoolableObject obj) {
			DeactiveObject(obj);
		}

		public void Dispose() {
			// Only pools whose objects are not owned by the pool warn about objects still in use
			// at disposal.
			if (ActiveObjects.Count > 0 && !ObjectsOwnedByPool) {
				
				Feedback.Warning(LOG_TAG, "Destroying pool while some objects are still active");

				foreach (var obj in ActiveObjects) {
					if (obj != null && !obj.Equals(null))
						Feedback.Warning(LOG_TAG, string.Format("Object '{0}' is still used by '{1}'.", obj.Id, obj.OwnerClass));
				}

				// Entries that are null, or whose Equals(null) reports true, are dropped here so
				// the loop below never calls Deactivate or SetParent on them.
				ActiveObjects.RemoveAll(item => item == null || item.Equals(null));
			}

			// Taking the last element each time avoids changing ActiveObjects while enumerating
			// it, because DeactiveObject removes the object from this list.
			while (ActiveObjects.Count > 0) {
				DeactiveObject(ActiveObjects.Last());
			}

			// After the loop above, this queue holds every formerly active object as well, so all
			// surviving objects get disposed.
			foreach (var obj in InactiveObjects) {
				obj.Dispose();
			}

			Instantiator.Dispose();
		}

		protected IPoolableObject ActivateInactiveObject() {
			var obj = InactiveObjects.Dequeue();
			ActiveObjects.Add(obj);
			obj.Activate();
			return obj;
		}

		/// <summary>
		/// Clears the owner before deactivating, then moves the object from the active list to the
		/// back of the idle queue.
		/// </summary>
		protected void DeactiveObject(IPoolableObject obj) {
			obj.OwnerClass = null;
			obj.Deactivate();
			ActiveObjects.Remove(obj);
			InactiveObjects.Enqueue(obj);
			if (Instantiator is GameObjectInstantiator) {
				var pooltransform = (Instantiator as GameObjectInstantiator).PoolRootTransform;
				// Only objects that are Unity Components have a transform to re-parent; other
				// poolable objects are just requeued.
				if (obj is Component) {
					(obj as Component).gameObject.transform.SetParent(pooltransform);
				}
			}
		}

		protected void GrowPool(int newSize) {
			// Growing never shrinks the pool: a target at or below the current total only logs and
			// returns.
			if (Count >= newSize) {
				Feedback.Log(LOG_TAG, "No need to grow pool to {0}, it's already at {1}.",  newSize, Count);
				return;
			}

			while (Count < newSize) {
				CreateNewObject();
			}
		}

		protected void CreateNewObject() {
			InactiveObjects.Enqueue(Instantiator.Instantiate(Prefab));
		}

	}

}
