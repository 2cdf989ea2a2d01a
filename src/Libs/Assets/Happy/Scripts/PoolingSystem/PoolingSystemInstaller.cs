/*
 * Zenject installer that binds the pool manager, pool factory and instantiator factory interfaces,
 * each to one shared instance.
 */
using Zenject;
using Happy.PoolingSystem.Internal;

namespace Happy.PoolingSystem {
	public class PoolingSystemInstaller : Installer {
		public override void InstallBindings() {
			Container.Bind<IPoolManager>().ToSingle<PoolManager>();
			Container.Bind<IPoolFactory>().ToSingle<PoolFactory>();
			Container.Bind<IPoolObjectInstantiatorFactory>().ToSingle<PoolObjectInstantiatorFactory>();
		}
	}
}
