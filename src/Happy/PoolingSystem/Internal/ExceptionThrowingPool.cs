using System;

namespace Happy.PoolingSystem.Internal {

	// When all objects are in use, asking for one more is an error.
	public class ExceptionThrowingPool : Pool {
		public ExceptionThrowingPool(IPoolableObject prefab, IPoolObjectInstantiator instantiator) : base(prefab, instantiator) {
		}

		protected override IPoolableObject InstantiateWhenPoolIsEmpty() {
			throw new InvalidOperationException("Pool '" + Id + "' is empty: all " + Capacity + " objects are in use");
		}
	}

}
