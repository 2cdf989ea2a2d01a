// Stand-in for Unity (UnityEngine): Instantiate, a deep copy. A GameObject (or a component's GameObject) is copied
// with its children and components; the serialized fields of the components (public or [SerializeField], not
// [NonSerialized]; lists, arrays and [Serializable] classes copied deep) are copied, and references to objects
// inside the copied tree point to the copies. The stand-in's own engine types copy all their fields not marked
// [NonSerialized]. Other objects (ScriptableObjects, materials...) are copied alone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	internal static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		// The fields Unity would serialize (for the stand-in's own engine types: all not marked [NonSerialized]).
		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !bases.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
					if (IsEngineType(t)) { list.Add(f); continue; }
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					if (IsSerializableType(f.FieldType)) list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsDefined(typeof(SerializableAttribute), false) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
		}

		internal static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject || original is Component)
			{
				GameObject source = original as GameObject ?? ((Component)original).gameObject;
				var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				GameObject copy = CopyTree(source, map);
				copy.name = source.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
				Transform t = copy.transform;
				if (parent != null)
				{
					t.parentTransform = parent;
					parent.children.Add(t);
				}
				else SceneRegistry.AddRoot(copy);
				if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
				else if (parent != null && worldSpace) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
				if (copy.activeInHierarchy) Lifecycle.Wake(new[] { copy }, false);
				return (Object)map[original];
			}
			var clone = (Object)Serializer.NewInstance(original.GetType());
			CopyFields(original, clone, new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { { original, clone } }, 0);
			clone.name = original.name + "(Clone)";
			if (clone is ScriptableObject so)
			{
				ScriptableObject.Created(so).name = original.name + "(Clone)";
				ScriptableObject.Woken(so);
			}
			return clone;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name, false, source.transform.GetType())
			{
				activeSelfFlag = source.activeSelfFlag, tag = source.tag, layer = source.layer,
			};
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components.Skip(1))
			{
				if (c.isDestroyed) continue;
				var nc = (Component)Serializer.NewInstance(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
				copy.AttachComponent(nc);
				map[c] = nc;
			}
			foreach (Transform child in source.transform.children)
			{
				Transform ct = CopyTree(child.gameObject, map).transform;
				ct.parentTransform = copy.transform;
				copy.transform.children.Add(ct);
			}
			return copy;
		}

		internal static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			(source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			foreach (FieldInfo f in Serializer.Fields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = value.GetType();
			// A struct is returned as it is, so any references in its fields to objects inside the
			// copied tree still point to the originals. Unity points them at the copies.
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string) return value;
			if (value is Array array)
			{
				Array result = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) result.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return result;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var result = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) result.Add(CopyValue(item, map, depth + 1));
				return result;
			}
			// Past ten levels of nested [Serializable] classes, the copy shares the original's
			// object. Unity's serialization depth limit leaves such deeper levels out instead.
			if (t.IsDefined(typeof(SerializableAttribute), false) && depth < 10 && !(value is IDictionary))
			{
				object result = Serializer.NewInstance(t);
				CopyFields(value, result, map, depth + 1);
				return result;
			}
			return value;
		}
	}
}
