/*
 * Each instantiator owns one root GameObject per pool, and every copy lives under it.
 */
using UnityEngine;
using Zenject;

namespace Happy.PoolingSystem.Internal {

	// Copies a prefab's GameObject under the pool's root object and injects the copy's components; the copies start inactive.
	public class GameObjectInstantiator : IPoolObjectInstantiator {
		private GameObject PoolRoot;
		private DiContainer Container;

		public GameObjectInstantiator(IPoolableObject prefab, DiContainer container) {
			PoolRoot = new GameObject("Pool(" + prefab.Id + ")");
			Container = container;
		}

		public Transform PoolRootTransform {
			get {
				return PoolRoot.transform;
			}
		}

		public IPoolableObject Instantiate(IPoolableObject prefab) {
			// The prefab must be a Component; otherwise this cast throws InvalidCastException.
			Component prefabComponent = (Component)prefab;
			GameObject copy = Object.Instantiate(prefabComponent.gameObject, PoolRootTransform);
			// Passing true also injects components on inactive children.
			foreach (MonoBehaviour component in copy.GetComponentsInChildren<MonoBehaviour>(true)) {
				Container.Inject(component);
			}
			// The returned object is the copy's component of the prefab component's exact type.
			IPoolableObject poolableCopy = (IPoolableObject)copy.GetComponent(prefabComponent.GetType());
			poolableCopy.Deactivate();
			return poolableCopy;
		}

		public void Dispose() {
			// Destroying the root also destroys every copy still parented under it.
			Object.Destroy(PoolRoot);
		}
	}

}
