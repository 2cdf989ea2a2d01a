/*
 * Keeps one pool per prefab Id, built by the injected factory, so prefabs that share an Id share a
 * pool.
 */
using System.Collections.Generic;

namespace Happy.PoolingSystem.Internal {

	public class PoolManager : IPoolManager {
		private IPoolFactory PoolFactory;
		private Dictionary<string, IPool> Pools = new Dictionary<string, IPool>();

		public PoolManager(IPoolFactory poolFactory) {
			PoolFactory = poolFactory;
		}

		public bool HasPool(IPoolableObject prefab) {
			return Pools.ContainsKey(prefab.Id);
		}

		public void CreatePool(IPoolableObject prefab) {
			// Dictionary.Add throws if the Id already has a pool, so check HasPool first.
			Pools.Add(prefab.Id, PoolFactory.Create(prefab));
		}

		public IPool GetPool(IPoolableObject prefab) {
			return Pools[prefab.Id];
		}

		public void DestroyPool(IPool pool) {
			Pools.Remove(pool.Id);
			pool.Dispose();
		}
	}

}
