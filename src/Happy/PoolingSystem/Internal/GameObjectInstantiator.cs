using UnityEngine;

namespace Happy.PoolingSystem.Internal {

	// Copies a prefab's GameObject under the pool's root object; the copies start inactive.
	public class GameObjectInstantiator : IPoolObjectInstantiator {
		private GameObject PoolRoot;

		public GameObjectInstantiator(IPoolableObject prefab) {
			PoolRoot = new GameObject("Pool(" + prefab.Id + ")");
		}

		public Transform PoolRootTransform {
			get {
				return PoolRoot.transform;
			}
		}

		public IPoolableObject Instantiate(IPoolableObject prefab) {
			Component prefabComponent = (Component)prefab;
			GameObject copy = Object.Instantiate(prefabComponent.gameObject, PoolRootTransform);
			IPoolableObject poolableCopy = (IPoolableObject)copy.GetComponent(prefabComponent.GetType());
			poolableCopy.Deactivate();
			return poolableCopy;
		}

		public void Dispose() {
			Object.Destroy(PoolRoot);
		}
	}

}
