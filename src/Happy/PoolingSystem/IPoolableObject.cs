using System;

namespace Happy.PoolingSystem {

	public interface IPoolableObject {
		string Id { get; }
		int MinPoolSize { get; }
		int MaxPoolSize { get; }
		EmptyPoolPolicy EmptyPoolPolicy { get; }

		// the class that holds the object while it is handed out
		Type OwnerClass { get; set; }

		void Activate();
		void Deactivate();
		void Dispose();
	}

}
