/*
 * Gives each ScriptableObject subtype one shared instance: Instance returns an already loaded
 * object of type T or else creates a hidden one. OnEnable destroys any further copy, and OnDisable
 * clears the cached reference.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Happy.Utils
{
	public class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
	{
		private static T _instance;

		public static T Instance
		{
			get {
				if (_instance == null) {
					object[] loadedInstances = Resources.FindObjectsOfTypeAll(typeof (T));
					if (loadedInstances.Length > 0) {
						_instance = (T)loadedInstances[0];
					} else {
						_instance = CreateInstance<T>();	
                        _instance.hideFlags = HideFlags.HideAndDontSave;
					}
				}
					
				return _instance;
			}
		}

		protected virtual void OnEnable()
		{
			if (_instance != null && _instance != this) {
				DestroyImmediate(this);
			}
		}

		protected virtual void OnDisable()
		{
			if (_instance == this) {
				_instance = null;
			}
		}
	}
}
