namespace Happy.PoolingSystem.Internal {

	// Makes the objects of one pool, copies of its prefab.
	public interface IPoolObjectInstantiator {
		IPoolableObject Instantiate(IPoolableObject prefab);
		void Dispose();
	}

}
