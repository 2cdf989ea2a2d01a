using Zenject;

namespace Happy.PoolingSystem.Internal {

	public class PoolObjectInstantiatorFactory : IPoolObjectInstantiatorFactory {
		private DiContainer Container;

		public PoolObjectInstantiatorFactory(DiContainer container) {
			Container = container;
		}

		// the poolable objects are components of prefabs; their copies are injected like the scene's objects
		public IPoolObjectInstantiator Create(IPoolableObject prefab) {
			return new GameObjectInstantiator(prefab, Container);
		}
	}

}
