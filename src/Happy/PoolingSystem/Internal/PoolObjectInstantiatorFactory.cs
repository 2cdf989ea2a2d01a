namespace Happy.PoolingSystem.Internal {

	public class PoolObjectInstantiatorFactory : IPoolObjectInstantiatorFactory {
		// the poolable objects are components of prefabs
		public IPoolObjectInstantiator Create(IPoolableObject prefab) {
			return new GameObjectInstantiator(prefab);
		}
	}

}
