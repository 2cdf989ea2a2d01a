namespace Happy.PoolingSystem {

	// The pools of the game, one per poolable prefab (by its Id).
	public interface IPoolManager {
		bool HasPool(IPoolableObject prefab);
		void CreatePool(IPoolableObject prefab);
		IPool GetPool(IPoolableObject prefab);
		void DestroyPool(IPool pool);
	}

}
