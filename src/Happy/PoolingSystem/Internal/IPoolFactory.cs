/*
 * Builds one Pool per prefab; PoolManager.CreatePool stores what it returns.
 */
namespace Happy.PoolingSystem.Internal {

	public interface IPoolFactory {
		Pool Create(IPoolableObject prefab);
	}

}
