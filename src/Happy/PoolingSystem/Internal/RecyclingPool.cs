namespace Happy.PoolingSystem.Internal {

	// When all objects are in use, the one in use the longest is taken back and handed out again.
	public class RecyclingPool : Pool {
		public RecyclingPool(IPoolableObject prefab, IPoolObjectInstantiator instantiator) : base(prefab, instantiator) {
		}

		protected override IPoolableObject InstantiateWhenPoolIsEmpty() {
			DeactiveObject(ActiveObjects[0]);
			return ActivateInactiveObject();
		}
	}

}
