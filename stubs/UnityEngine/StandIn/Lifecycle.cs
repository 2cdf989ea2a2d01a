// Stand-in for Unity (UnityEngine): the lifecycle of components. Awake and OnEnable when an object becomes active
// in a loaded scene, OnDisable when it stops being so, OnDestroy on destroy; the registry of live behaviours the
// player loop drives; the messages found by reflection (private ones too), as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, bool withArgument)
		{
			var key = (type, name, withArgument);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (withArgument ? 1 : 0) && !m.IsGenericMethodDefinition);
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		internal static bool Has(object target, string name) { return Find(target.GetType(), name, false) != null; }

		// Calls the message if the target has it; exceptions are logged, as Unity does. Returns what it returned.
		internal static object Call(object target, string name, object argument = null, bool withArgument = false)
		{
			MethodInfo m = argument != null || withArgument
				? Find(target.GetType(), name, true) ?? Find(target.GetType(), name, false)
				: Find(target.GetType(), name, false);
			if (m == null) return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { argument } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target as Object);
				return null;
			}
		}

		internal static bool Send(object target, string name, object argument = null)
		{
			if (Find(target.GetType(), name, false) == null && Find(target.GetType(), name, true) == null) return false;
			Call(target, name, argument, true);
			return true;
		}
	}

	internal static class Lifecycle
	{
		// Every awake behaviour in a scene, by [DefaultExecutionOrder] then in the order they woke.
		internal static readonly List<Behaviour> live = new List<Behaviour>();
		static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
		internal static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();

		internal static void Reset()
		{
			live.Clear();
			pendingDestroys.Clear();
			scriptableObjects.Clear();
		}

		static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
		internal static int ExecutionOrder(Type t)
		{
			if (!orders.TryGetValue(t, out int order))
			{
				var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(t, typeof(DefaultExecutionOrder), true);
				orders[t] = order = attr != null ? attr.order : 0;
			}
			return order;
		}

		static void Register(Behaviour b)
		{
			int order = ExecutionOrder(b.GetType());
			int i = live.Count;
			while (i > 0 && ExecutionOrder(live[i - 1].GetType()) > order) i--;
			live.Insert(i, b);
		}

		internal static IEnumerable<GameObject> Subtree(GameObject go, bool activeOnly)
		{
			if (activeOnly && !go.activeSelfFlag) yield break;
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				foreach (GameObject g in Subtree(child.gameObject, activeOnly)) yield return g;
		}

		// Sends Awake then OnEnable to the components of objects that are now active in a loaded scene.
		internal static void Wake(IEnumerable<GameObject> roots, bool byExecutionOrder)
		{
			List<Component> list = roots.SelectMany(r => Subtree(r, true)).SelectMany(g => g.components).ToList();
			if (byExecutionOrder) list = list.OrderBy(c => ExecutionOrder(c.GetType())).ToList();
			foreach (Component c in list) WakeComponent(c);
		}

		static void WakeComponent(Component c)
		{
			if (c.isDestroyed || c.owner == null || !c.owner.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is Behaviour b) Register(b);
				Messages.Call(c, "Awake");
			}
			if (c is Behaviour be && be.enabledFlag && !be.onEnabled && !c.isDestroyed && c.owner.activeInHierarchy)
			{
				be.onEnabled = true;
				Messages.Call(c, "OnEnable");
			}
		}

		static void Sleep(GameObject root)
		{
			foreach (GameObject g in Subtree(root, true).ToList())
				foreach (Component c in g.components.ToArray())
				{
					// an object that an earlier OnDisable moved out of the hierarchy stays active and enabled
					if (!Within(g.transform, root.transform)) break;
					if (c is MonoBehaviour mb) Coroutines.Stop(mb, r => true);
					if (c is Behaviour b && b.onEnabled)
					{
						b.onEnabled = false;
						Messages.Call(c, "OnDisable");
					}
				}
		}

		static bool Within(Transform t, Transform root)
		{
			for (; t != null; t = t.parentTransform) if (t == root) return true;
			return false;
		}

		internal static void ComponentAdded(Component c) { WakeComponent(c); }

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelfFlag == value) return;
			bool was = go.activeInHierarchy;
			if (!value && was) { Sleep(go); }
			go.activeSelfFlag = value;
			if (value && go.activeInHierarchy) Wake(new[] { go }, false);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.enabledFlag == value) return;
			b.enabledFlag = value;
			if (b.owner == null || !b.owner.activeInHierarchy || !b.awoken) return;
			if (value && !b.onEnabled) { b.onEnabled = true; Messages.Call(b, "OnEnable"); }
			else if (!value && b.onEnabled) { b.onEnabled = false; Messages.Call(b, "OnDisable"); }
		}

		internal static void Reparent(Transform t, Transform parent, bool worldPositionStays)
		{
			if (t.parentTransform == parent) return;
			GameObject go = t.gameObject;
			bool was = go.activeInHierarchy;
			Vector3 p = t.position, s = t.lossyScale;
			Quaternion r = t.rotation;
			SceneData scene = t.root.gameObject.sceneData;
			if (t.parentTransform != null) t.parentTransform.children.Remove(t);
			else SceneRegistry.RemoveRoot(go);
			t.parentTransform = parent;
			if (parent != null) parent.children.Add(t);
			else SceneRegistry.AddRoot(go, scene);
			if (worldPositionStays)
			{
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				Quaternion pr = parent != null ? parent.rotation : Quaternion.identity;
				t.SetLocal(parent != null ? parent.InverseTransformPoint(p) : p, Quaternion.Inverse(pr) * r,
					new Vector3(ps.x != 0 ? s.x / ps.x : 0, ps.y != 0 ? s.y / ps.y : 0, ps.z != 0 ? s.z / ps.z : 0));
			}
			bool now = go.activeInHierarchy;
			if (was && !now) Sleep(go);
			else if (!was && now) Wake(new[] { go }, false);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (!pendingDestroys.Any(p => ReferenceEquals(p.obj, obj))) pendingDestroys.Add((obj, Time.time + delay));
		}

		internal static void ProcessDestroys()
		{
			foreach (var p in pendingDestroys.ToArray())
				if (p.time <= Time.time)
				{
					pendingDestroys.Remove(p);
					if (p.obj) DestroyNow(p.obj);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the Transform of '" + c.name + "' is not allowed."); return; }
				DestroyComponent(c);
				c.owner.components.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject so)
				{
					Messages.Call(so, "OnDisable");
					Messages.Call(so, "OnDestroy");
					scriptableObjects.Remove(so);
				}
				obj.MarkDestroyed();
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.isDestroyed) return;
			if (go.activeInHierarchy) Sleep(go);
			foreach (GameObject g in Subtree(go, false).ToList())
			{
				foreach (Component c in g.components.ToArray()) DestroyComponent(c);
				g.MarkDestroyed();
			}
			Transform t = go.transform;
			if (t.parentTransform != null) t.parentTransform.children.Remove(t);
			else SceneRegistry.RemoveRoot(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.isDestroyed) return;
			if (c is Behaviour b)
			{
				if (b.onEnabled) { b.onEnabled = false; Messages.Call(c, "OnDisable"); }
				if (c is MonoBehaviour mb) { Coroutines.Stop(mb, r => true); Invokes.Cancel(mb, null); }
				live.Remove(b);
			}
			if (c.awoken) Messages.Call(c, "OnDestroy");
			c.MarkDestroyed();
		}

		// The objects FindObjectsOfType sees: objects of loaded scenes (active ones only unless asked),
		// their components, and ScriptableObjects.
		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			var result = new List<Object>();
			if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
				foreach (SceneData s in SceneRegistry.AllLoaded())
					foreach (GameObject root in s.roots.ToArray())
						foreach (GameObject g in Subtree(root, !includeInactive))
						{
							if (type.IsInstanceOfType(g)) result.Add(g);
							result.AddRange(g.components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)));
						}
			result.AddRange(scriptableObjects.Where(o => !o.isDestroyed && type.IsInstanceOfType(o)));
			return result;
		}

		// Start for every awake, enabled behaviour that has not had it yet (before its first Update).
		internal static void RunStarts()
		{
			foreach (Behaviour b in live.ToArray())
				if (!b.started && b.onEnabled && !b.isDestroyed && b.isActiveAndEnabled)
				{
					b.started = true;
					object r = Messages.Call(b, "Start");
					if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb) Coroutines.Start(mb, e, "Start");
				}
		}

		internal static void SendToAll(string message)
		{
			foreach (Behaviour b in live.ToArray())
				if (b.started && b.onEnabled && !b.isDestroyed && Messages.Find(b.GetType(), message, false) != null && b.isActiveAndEnabled)
					Messages.Call(b, message);
		}
	}
}
