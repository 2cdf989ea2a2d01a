// Stand-in for Unity (UnityEngine): GameObject, a named node with a Transform and components; active flags, tags,
// layers; Find by name or path, by tag. Awake/OnEnable/OnDisable are sent by StandIn/Lifecycle.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		// The scene of a root object (children live in their root's scene); null for prefab assets (loaded from
		// Resources or views), which never wake.
		internal SceneData sceneData;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components) : this(name, false, typeof(Transform))
		{
			SceneRegistry.AddRoot(this);
			foreach (Type t in components) AddComponent(t);
		}
		// For the stand-in's loader and cloner: a bare object, not in any scene, its Transform of the given type.
		internal GameObject(string name, bool unused, Type transformType)
		{
			this.name = name;
			AttachComponent((Component)Activator.CreateInstance(transformType, true));
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return new Scene(transform.root.gameObject.sceneData); } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy { get { return activeSelfFlag && (transform.parent == null ? sceneData != null && sceneData.isLoaded : transform.parent.gameObject.activeInHierarchy); } }
		public bool isStatic { get; set; }
		public int layer { get; set; }
		public string tag { get { return tagValue; } set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		public bool CompareTag(string tag) { return tagValue == tag; }

		public void SetActive(bool value) { Lifecycle.SetActive(this, value); }

		internal void AttachComponent(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			Lifecycle.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.isDestroyed && c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var result = new List<Component>();
			CollectInChildren(this, type, includeInactive, result);
			return result.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !go.activeSelfFlag) return;
			result.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children) CollectInChildren(child.gameObject, type, includeInactive, result);
		}

		public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			var result = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.GetComponents(type));
			return result.ToArray();
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) received |= Messages.Send(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) { return SceneRegistry.Find(name); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Lifecycle.FindObjects(typeof(GameObject), false).Cast<GameObject>().Where(g => g.CompareTag(tag)).ToArray();
		}
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
