using System;

namespace Happy.PoolingSystem {

	public static class PoolExtensions {
		// Hands out an object of the pool as the type the caller works with (e.g. the prefab's MonoBehaviour).
		public static T Instantiate<T>(this IPool pool, Type ownerClass) where T : class {
			return pool.Instantiate(ownerClass) as T;
		}
	}

}
