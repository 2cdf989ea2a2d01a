// Stand-in for Unity (UnityEngine): the one loader of plain views. It builds scenes (Views/<name>.json), prefabs
// (Resources/<path>.json loaded as a GameObject; "view:" references) and assets (ScriptableObjects and others,
// Resources/<path>.json) alike. No art, no layout: only the objects, components and fields the code looks up.
//
// THE VIEW FORMAT (JSON; comments and trailing commas allowed)
//   scene:  [ object, object, ... ]      (its root objects; a single object is taken as a one-root scene)
//   prefab: object
//   asset:  {"asset": "TypeName", "name": "optional", "fields": { field: value, ... }}
//           (loaded as a known type, e.g. Resources.Load<NudgeSettings>, the file may hold only { field: value })
//   object: {"name": "Root", "active": false, "tag": "Player", "layer": 5,
//            "components": {"TypeName": { field: value, ... }, "TypeName#2": {...}},
//            "children": [ object, ... ]}
//           Only "name" is needed (defaults: active, "Untagged", layer 0, no components, no children).
//           Type names: short ("UIScreen") or full ("Crashers.UI_Main", nested "Outer+Inner"), from any loaded
//           assembly. "#2" tells apart two components of one type. A "RectTransform" entry makes the object's
//           Transform a RectTransform; "Transform"/"RectTransform" entries set its properties (localPosition...).
//   fields: the serialized fields (public or [SerializeField], base classes too; engine types: fields or public
//           properties). Values: number, string, true/false, null; enums by name or number; [ ... ] for arrays and
//           lists; { "x": 1, "y": 2 } for structs (Vector3, Color...) and [Serializable] classes (what is left out
//           keeps its default: 0 for a struct's fields, e.g. a Color's "a").
//           A field of an Object type (GameObject, a component, an asset) takes:
//             "Root/Panel/OK"         the object at that path in this view (from a root object's name); the field's
//                                     type picks the GameObject or its component of that type;
//             "Root/Panel/OK:Button"  its component of that type (for a field of a base type);
//             "res:Path/To/Asset"     Resources.Load(path, field type);
//             "view:Name"             the view Views/Name.json as a prefab;
//             "icon_car"              for art (Sprite, Texture, Material, Mesh, Font, Shader...): a blank
//                                     placeholder of that name; for a ScriptableObject type (e.g. the Animator's
//                                     "behaviours"): a new one of that type;
//             { ... }                 an asset built in place: {"asset": "Type", "fields": {...}}, or the fields alone.
//   example, Views/UI_Example.json (an additive screen whose root carries a RootObject):
//     [{"name": "UI_Example", "components": {"RootObject": {"RootTarget": "UI_Example/Screen"}},
//       "children": [{"name": "Screen", "components": {"RectTransform": {}, "CanvasGroup": {},
//         "Animator": {"behaviours": ["StateEnteredFinishableAction"]},
//         "UI_Example": {"MainAnimator": "UI_Example/Screen", "CanvasGroup": "UI_Example/Screen"}}}]}]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.StandIn
{
	internal static class ViewLoader
	{
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		static readonly Dictionary<string, GameObject> prefabViews = new Dictionary<string, GameObject>();
		static bool assembliesLoaded;

		internal static void Reset() { prefabViews.Clear(); }

		class Context
		{
			public string file;
			public readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
			public readonly List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
		}

		static JsonDocument Parse(string file)
		{
			try { return JsonDocument.Parse(File.ReadAllText(file), options); }
			catch (JsonException e) { throw new FormatException("View " + file + ": " + e.Message, e); }
		}

		internal static List<GameObject> LoadScene(string file)
		{
			using (JsonDocument doc = Parse(file))
			{
				var ctx = new Context { file = file };
				JsonElement root = doc.RootElement;
				var nodes = root.ValueKind == JsonValueKind.Array ? root.EnumerateArray().ToList() : new List<JsonElement> { root };
				List<GameObject> roots = nodes.Select(n => BuildObject(n, "", ctx)).ToList();
				SetPendingFields(ctx);
				return roots;
			}
		}

		internal static GameObject LoadPrefab(string file)
		{
			List<GameObject> roots = LoadScene(file);
			return roots.FirstOrDefault();
		}

		internal static GameObject PrefabView(string name)
		{
			if (!prefabViews.TryGetValue(name, out GameObject prefab) || !prefab)
				prefabViews[name] = prefab = LoadPrefab(Path.Combine(Player.ViewsFolder, name + ".json"));
			return prefab;
		}

		// A JSON file of Resources as the type asked for: a prefab (GameObject), or an asset.
		internal static Object LoadResource(string file, Type type)
		{
			using (JsonDocument doc = Parse(file))
			{
				JsonElement root = doc.RootElement;
				bool isAsset = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("asset", out _);
				if (!isAsset && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object)))
				{
					GameObject go = LoadPrefab(file);
					return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
				}
				var ctx = new Context { file = file };
				Object asset = BuildAsset(root, type, ctx);
				SetPendingFields(ctx);
				return type.IsInstanceOfType(asset) ? asset : null;
			}
		}

		static GameObject BuildObject(JsonElement node, string parentPath, Context ctx)
		{
			string name = node.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
			JsonElement comps = node.TryGetProperty("components", out JsonElement c) ? c : default;
			bool rect = comps.ValueKind == JsonValueKind.Object && comps.TryGetProperty("RectTransform", out _);
			var go = new GameObject(name, false, rect ? typeof(RectTransform) : typeof(Transform));
			if (node.TryGetProperty("active", out JsonElement a)) go.activeSelfFlag = a.GetBoolean();
			if (node.TryGetProperty("tag", out JsonElement t)) go.tag = t.GetString();
			if (node.TryGetProperty("layer", out JsonElement l)) go.layer = l.GetInt32();
			string path = parentPath.Length == 0 ? name : parentPath + "/" + name;
			if (!ctx.paths.ContainsKey(path)) ctx.paths[path] = go;
			if (comps.ValueKind == JsonValueKind.Object)
				foreach (JsonProperty p in comps.EnumerateObject())
				{
					string typeName = p.Name.Split('#')[0];
					Component comp;
					if (typeName == "Transform" || typeName == "RectTransform") comp = go.transform;
					else
					{
						Type type = ResolveType(typeName, typeof(Component), ctx.file);
						comp = (Component)Serializer.NewInstance(type);
						go.AttachComponent(comp);
					}
					ctx.pending.Add((comp, p.Value));
				}
			if (node.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement child in children.EnumerateArray())
				{
					Transform ct = BuildObject(child, path, ctx).transform;
					ct.parentTransform = go.transform;
					go.transform.children.Add(ct);
				}
			return go;
		}

		static void SetPendingFields(Context ctx)
		{
			foreach (var (target, fields) in ctx.pending.ToList())
				SetFields(target, fields, ctx);
		}

		static void SetFields(object target, JsonElement fields, Context ctx)
		{
			foreach (JsonProperty p in fields.ValueKind == JsonValueKind.Object ? fields.EnumerateObject().ToList() : new List<JsonProperty>())
			{
				if (p.Name == "enabled" && target is Behaviour b) { b.enabledFlag = p.Value.GetBoolean(); continue; }
				Type type = target.GetType();
				FieldInfo f = Serializer.Fields(type).FirstOrDefault(x => x.Name == p.Name)
					?? Serializer.Fields(type).FirstOrDefault(x => x.GetCustomAttributes<UnityEngine.Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == p.Name));
				PropertyInfo prop = f == null && Serializer.IsEngineType(type) ? type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public) : null;
				if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType, ctx));
				else if (prop != null && prop.CanWrite) prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx));
				else Debug.LogError("View " + ctx.file + ": " + type.FullName + " has no serialized field '" + p.Name + "'");
			}
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object Convert(JsonElement v, Type type, Context ctx)
		{
			if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null) return Convert(v, underlying, ctx);
			if (typeof(Object).IsAssignableFrom(type)) return ObjectReference(v, type, ctx);
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
			if (type.IsPrimitive || type == typeof(decimal))
			{
				if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
					return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
				return System.Convert.ChangeType(v.GetInt64(), type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				List<object> items = v.EnumerateArray().Select(e => Convert(e, type.GetElementType(), ctx)).ToList();
				Array array = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, type.GetGenericArguments()[0], ctx));
				return list;
			}
			if (type == typeof(object))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Number ? (object)v.GetDouble() : v.GetRawText();
			object result = Serializer.NewInstance(type);
			SetFields(result, v, ctx);
			return result;
		}

		internal static bool IsArt(Type type)
		{
			return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && !typeof(GameObject).IsAssignableFrom(type)
				&& !typeof(Component).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type);
		}

		internal static Object Placeholder(Type type, string name)
		{
			if (type.IsAbstract) return null;
			var o = (Object)Serializer.NewInstance(type);
			o.name = name;
			return o;
		}

		static Object ObjectReference(JsonElement v, Type type, Context ctx)
		{
			if (v.ValueKind == JsonValueKind.Object)
			{
				if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
					throw new FormatException("View " + ctx.file + ": a " + type.Name + " is given by its path (\"Root/Child\"), not built in place");
				return BuildAsset(v, type, ctx);
			}
			string s = v.GetString();
			if (string.IsNullOrEmpty(s)) return null;
			Object found;
			if (s.StartsWith("res:"))
				found = Resources.Load(s.Substring(4), type);
			else if (s.StartsWith("view:"))
			{
				GameObject prefab = PrefabView(s.Substring(5));
				found = type.IsAssignableFrom(typeof(GameObject)) ? prefab : prefab?.GetComponent(type);
			}
			else if (IsArt(type)) return Placeholder(type, s);
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) return BuildAsset(default, ResolveType(s, type, ctx.file), ctx);
			else
			{
				string[] parts = s.Split(':');
				ctx.paths.TryGetValue(parts[0], out GameObject go);
				Type wanted = parts.Length > 1 ? ResolveType(parts[1], typeof(Component), ctx.file) : type;
				found = go == null ? null : wanted.IsAssignableFrom(typeof(GameObject)) ? go : (Object)go.GetComponent(wanted);
			}
			if (found == null) Debug.LogError("View " + ctx.file + ": no " + type.Name + " at '" + s + "'");
			return found;
		}

		// {"asset": "Type", "name": "...", "fields": {...}}, or the fields alone of the declared type.
		static Object BuildAsset(JsonElement v, Type declared, Context ctx)
		{
			Type type = declared;
			JsonElement fields = v;
			string name = "";
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out JsonElement a))
			{
				type = ResolveType(a.GetString(), declared, ctx.file);
				fields = v.TryGetProperty("fields", out JsonElement f) ? f : default;
				if (v.TryGetProperty("name", out JsonElement n)) name = n.GetString();
			}
			if (type.IsAbstract) throw new FormatException("View " + ctx.file + ": give the type of the " + declared.Name + " (\"asset\": \"TypeName\")");
			var asset = (Object)Serializer.NewInstance(type);
			if (asset is ScriptableObject so) ScriptableObject.Created(so);
			asset.name = name;
			SetFields(asset, fields, ctx);
			if (asset is ScriptableObject woken) ScriptableObject.Woken(woken);
			return asset;
		}

		// A type by full name ("A.B", nested "A.B+C") or short name, in any loaded assembly, of the given base type.
		internal static Type ResolveType(string name, Type baseType = null, string file = null)
		{
			baseType = baseType ?? typeof(Object);
			string key = baseType.FullName + "|" + name;
			if (typeCache.TryGetValue(key, out Type found)) return found;
			List<Type> candidates = Candidates(name, baseType);
			if (candidates.Count == 0 && !assembliesLoaded)
			{
				assembliesLoaded = true;
				foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
				{
					string asmName = Path.GetFileNameWithoutExtension(dll);
					if (AppDomain.CurrentDomain.GetAssemblies().Any(x => x.GetName().Name == asmName)) continue;
					try { Assembly.LoadFrom(dll); } catch (Exception) { }
				}
				candidates = Candidates(name, baseType);
			}
			if (candidates.Count != 1)
				throw new FormatException((file != null ? "View " + file + ": " : "") + (candidates.Count == 0
					? "no type " + name + " (" + baseType.Name + ")"
					: "type " + name + " is ambiguous, write one of: " + string.Join(", ", candidates.Select(c => c.FullName))));
			return typeCache[key] = candidates[0];
		}

		static List<Type> Candidates(string name, Type baseType)
		{
			var result = new List<Type>();
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic) continue;
				Type exact = asm.GetType(name);
				if (exact != null && baseType.IsAssignableFrom(exact)) return new List<Type> { exact };
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				result.AddRange(types.Where(t => (t.Name == name || t.FullName.EndsWith("." + name) || t.FullName.EndsWith("+" + name)) && baseType.IsAssignableFrom(t)));
			}
			return result.Distinct().ToList();
		}
	}
}
