/*
 * Lazily creates one T per closed type, using double-checked locking on s_mutex. Instantiate
 * invokes T's parameterless constructor of any visibility through reflection. On any exception it
 * reports an error and returns null, so the next access tries creation again.
 */
using System;
using Happy.Feedback_;
using System.Reflection;
using Debug = UnityEngine.Debug;

namespace Happy.Utils
{
    public abstract class ThreadSafeSingleton<T> where T : class 
	{
		protected ThreadSafeSingleton() { }
		private static T s_instance = null;
		private static object s_mutex = new object ();
		
		public static T Instance { 
			get {
				if (s_instance == null) {
					lock (s_mutex) {
						if (s_instance == null) {
							s_instance = Instantiate();
						}
					}
				}
				return s_instance;
			}
		}

		private static T Instantiate()
		{
			try
			{
				var ctor = typeof(T).GetConstructor(
					BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, 
					null, 
					new Type[]{},
					null);
				T instance = (T)ctor.Invoke(null);
				return instance;
			}
			catch (Exception e)
			{
				Feedback.Error("Singleton", "Constructor exception: " + e.Message);
				return null;
			}
		}

		public static void ResetInstance()
		{
			// Clears the instance under the same lock, so the next Instance access builds a fresh
			// object.
			lock (s_mutex) {
				s_instance = null;
			}
		}
	}
}
