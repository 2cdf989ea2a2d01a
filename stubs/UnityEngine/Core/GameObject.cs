// Stand-in for Unity (UnityEngine): GameObject, a named node with a Transform and components; active flags, tags,
// layers; Find by name or path, by tag. Awake/OnEnable/OnDisable are sent by StandIn/Lifecycle.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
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
		public GameObject(string name, params Type[] components)
			: this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform))
		{
			SceneRegistry.AddRoot(this);
			foreach (Type t in components) if (t != typeof(RectTransform)) AddComponent(t);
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
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as the tag here (null or empty as Untagged), while Unity rejects a
		/// tag that is not defined in the project.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; } }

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

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !go.activeSelfFlag) return;
			result.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children) CollectInChildren(child.gameObject, type, includeInactive, result);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(type) != null) return t.gameObject.GetComponent(type);
			return null;
		}

		public static GameObject Find(string name) { return SceneRegistry.Find(name); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, unlike Unity, which throws.
			return Lifecycle.FindObjects(typeof(GameObject), false).Cast<GameObject>().Where(g => g.tag == tag).ToArray();
		}
		/// <summary>
		/// Only a MeshFilter and a MeshRenderer are added, with no mesh set and no collider, where
		/// Unity also gives the primitive its mesh and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
