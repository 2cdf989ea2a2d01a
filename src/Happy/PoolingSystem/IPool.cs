/*
 * Contract of one object pool that hands out poolable objects to an owner class and takes them
 * back.
 */
using System;

namespace Happy.PoolingSystem {

	public interface IPool {
		string Id { get; }
		int Count { get; }
		int Capacity { get; }
		int ActiveCount { get; }
		Type PrefabType { get; }
		bool ObjectsOwnedByPool { get; }

		IPoolableObject Instantiate(Type ownerClass);
		void Release(IPoolableObject obj);
		void Dispose();
	}

}
