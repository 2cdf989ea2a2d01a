/*
 * Maps a prefab's EmptyPoolPolicy to pool ownership: Recycle counts as owned by the pool,
 * Exception as not owned, and any other value throws.
 */
namespace Happy.PoolingSystem {

	public static class PoolableObjectExtensions {
		public static bool IsOwnedByPool(this IPoolableObject obj) {
			switch (obj.EmptyPoolPolicy) {
				case EmptyPoolPolicy.Recycle:
					return true;
				case EmptyPoolPolicy.Exception:
					return false;
				default:
					throw new System.NotImplementedException("Unknown EmptyPoolPolicy " + obj.EmptyPoolPolicy.ToString());
			}
		}
	}

}
