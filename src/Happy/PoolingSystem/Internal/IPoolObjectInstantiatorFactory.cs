/*
 * Gives each prefab its instantiator; the Zenject-backed implementation returns a
 * GameObjectInstantiator.
 */
namespace Happy.PoolingSystem.Internal {

	public interface IPoolObjectInstantiatorFactory {
		IPoolObjectInstantiator Create(IPoolableObject prefab);
	}

}
