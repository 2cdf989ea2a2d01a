/*
 * Serialized fields give a prefab its pool's Id, size bounds and empty-pool policy, all read-only
 * at runtime; Activate and Deactivate switch the whole GameObject on and off, and Dispose destroys
 * it rather than deactivating it.
 */
using System;
using UnityEngine;

namespace Happy.PoolingSystem {

	// Makes a prefab poolable: its pool holds copies of the prefab's GameObject, inactive while not handed out.
	public class PoolableGameObject : MonoBehaviour, IPoolableObject {
		[SerializeField] private string _id;
		[SerializeField] private int _minPoolSize = 1;
		[SerializeField] private int _maxPoolSize = 1;
		[SerializeField] private EmptyPoolPolicy _emptyPoolPolicy = EmptyPoolPolicy.Recycle;

		public string Id {
			get {
				return _id;
			}
		}

		public int MinPoolSize {
			get {
				return _minPoolSize;
			}
		}

		public int MaxPoolSize {
			get {
				return _maxPoolSize;
			}
		}

		public EmptyPoolPolicy EmptyPoolPolicy {
			get {
				return _emptyPoolPolicy;
			}
		}

		/// <summary>
		/// Unity does not serialize this auto-property, so each copy starts with it null until a
		/// caller sets it.
		/// </summary>
		public Type OwnerClass { get; set; }

		public void Activate() {
			gameObject.SetActive(true);
		}

		public void Deactivate() {
			gameObject.SetActive(false);
		}

		public void Dispose() {
			Destroy(gameObject);
		}
	}

}
