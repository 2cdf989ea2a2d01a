// Stand-in for Unity (UnityEngine): ScriptableObject, a data asset; CreateInstance, or loaded from a plain view
// (StandIn/ViewLoader.cs). Awake and OnEnable when created, OnDisable and OnDestroy when destroyed.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = Created((ScriptableObject)Activator.CreateInstance(type, true));
			Woken(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(ViewLoader.ResolveType(className)); }


		// The loader and cloner create the instance, fill its fields, then wake it.
		internal static ScriptableObject Created(ScriptableObject so)
		{
			so.name = "";
			Lifecycle.scriptableObjects.Add(so);
			return so;
		}
		internal static void Woken(ScriptableObject so)
		{
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
		}
	}
}
