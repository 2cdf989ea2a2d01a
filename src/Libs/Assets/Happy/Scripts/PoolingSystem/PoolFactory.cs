/*
 * Builds a Pool for a prefab, choosing the subclass from the prefab's EmptyPoolPolicy and letting
 * the Zenject container construct it, with the prefab and a freshly made instantiator passed as
 * extra arguments.
 */
using Zenject;
using System;

namespace Happy.PoolingSystem.Internal {
	public class PoolFactory : IPoolFactory {
		private DiContainer Container;
		private IPoolObjectInstantiatorFactory InstantiatorFactory;

		public PoolFactory(DiContainer container, IPoolObjectInstantiatorFactory instantiatorFactory) {
			Container = container;
			InstantiatorFactory = instantiatorFactory;
		}

		public Pool Create(IPoolableObject prefab) {
			var instantiator = InstantiatorFactory.Create(prefab);
			switch (prefab.EmptyPoolPolicy) {
				case EmptyPoolPolicy.Exception:
					return Container.Instantiate<ExceptionThrowingPool>(new object[] { prefab, instantiator });
				case EmptyPoolPolicy.Recycle:
					return Container.Instantiate<RecyclingPool>(new object[] { prefab, instantiator });
				default:
					// Any policy other than Exception or Recycle fails here, before a pool is
					// built.
					throw new NotImplementedException("Unknown EmptyPoolPolicy: " + prefab.EmptyPoolPolicy.ToString());
			}

		}
	}
}
