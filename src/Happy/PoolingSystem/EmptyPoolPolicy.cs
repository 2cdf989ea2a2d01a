namespace Happy.PoolingSystem {

	// What a pool does when an object is asked for and all of its objects are in use.
	public enum EmptyPoolPolicy {
		// the object in use the longest is taken back and handed out again (the pool owns its objects)
		Recycle,
		// an exception is thrown (the users own the objects they were handed)
		Exception
	}

}
