/*
 * Reflection helpers that find implementing types, compare object graphs member by member, read
 * fields and properties by name, and list loaded assemblies by location or name. MemberwiseEquals
 * recurses through ArraysMemberwiseEqual and through the instance fields of any visibility. It
 * compares value types and strings with Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Happy.Utils
{
	public static class ReflectionUtils
	{
		public static IEnumerable<Type> GetImplementationsOf<T>()
		{
			Type interfaceType = typeof(T);
			return GetImplementationsOf(interfaceType);
		}

		public static IEnumerable<Type> GetImplementationsOf(Type interfaceType)
		{
			// Only assemblies whose full name starts with "Assembly-CSharp" are scanned. For a
			// class argument, the class itself and its subclasses pass the filter, and abstract
			// classes pass too.
			return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.FullName.StartsWith("Assembly-CSharp"))
                .SelectMany(assembly => assembly.GetTypes())
				.Where(type => type.IsClass && interfaceType.IsAssignableFrom(type));
		}

		public static bool MemberwiseEquals(object a, object b)
		{
			// Two nulls count as equal; exactly one null counts as unequal.
			if (AnyParameterIsNull(a, b)) {
				return BothParametersAreNull(a, b);
			}

			// Exact runtime types must match, so a base instance and a derived instance never
			// compare equal.
			if (AreDifferentType(a, b)) {
				return false;
			}

			// Value types use their own Equals, so struct fields are not walked here; strings
			// compare by content.
			if (IsValueType(a) || a is string) {
				return a.Equals(b);
			}

			if (a is Array) {
				return ArraysMemberwiseEqual((Array)a, (Array)b);
			}

			// With these flags GetFields does not return private fields declared in base classes,
			// so those fields are not compared.
			foreach (FieldInfo field in GetAllNonStaticFields(a))
			{
				if (!MemberwiseEquals(field.GetValue(a), field.GetValue(b))) {
					return false;
				}
			}

			return true;
		}

		private static bool ArraysMemberwiseEqual(Array a, Array b)
		{
			// Every dimension length must match; e.g. a 2x3 and a 3x2 array differ even though
			// both hold 6 elements. Elements are then compared in enumeration order.
			for (int d = 0; d < a.Rank; d++) {
				if (a.GetLength(d) != b.GetLength(d)) {
					return false;
				}
			}
			var enumA = a.GetEnumerator();
			var enumB = b.GetEnumerator();
			while (enumA.MoveNext() && enumB.MoveNext()) {
				if (!MemberwiseEquals(enumA.Current, enumB.Current)) {
					return false;
				}
			}
			return true;
		}

		private static bool AnyParameterIsNull(object a, object b)
		{
			return a == null || b == null;
		}

		private static bool BothParametersAreNull(object a, object b)
		{
			return a == null && b == null;
		}

		private static bool AreDifferentType(object a, object b)
		{
			return a.GetType() != b.GetType();
		}

		private static bool IsValueType(object a)
		{
			return a.GetType().IsValueType;
		}

		private static FieldInfo[] GetAllNonStaticFields(object obj)
		{
			return obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		/// <summary>
		/// Finds an instance or static field of any visibility; for a static field the instance
		/// argument is ignored by GetValue.
		/// </summary>
		public static object GetFieldValue(Type type, object instance, string fieldName)
		{
			BindingFlags bindFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo field = type.GetField(fieldName, bindFlags);
			return field.GetValue(instance);
		}

		/// <summary>
		/// Looks the field up on the compile-time type TObject rather than the instance's runtime
		/// type, then casts the value to TField.
		/// </summary>
		public static TField GetFieldValue<TField,TObject>(TObject instance, string fieldName)
		{
			BindingFlags bindFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo field = typeof(TObject).GetField(fieldName, bindFlags);
			return (TField)field.GetValue(instance);
		}

		/// <summary>
		/// Same lookup as the generic field reader, applied to a property on TObject and invoked
		/// with no index arguments.
		/// </summary>
		public static TProperty GetPropertyValue<TProperty,TObject>(TObject instance, string propertyName)
		{
			BindingFlags bindFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo prop = typeof(TObject).GetProperty(propertyName, bindFlags);
			return (TProperty)prop.GetValue(instance, null);
		}

		public static IEnumerable<Assembly> GetAssembliesInProject(bool includeEditorAssemblies = false)
		{
			var scriptAssemblyPath = Application.dataPath + "/../Library/ScriptAssemblies";
			scriptAssemblyPath = Path.GetFullPath(scriptAssemblyPath);
			// Keeps assemblies loaded from Library/ScriptAssemblies or from under the data path.
			// Dynamic AssemblyBuilder assemblies are filtered out before Location is read, since
			// they have no file location. Unless includeEditorAssemblies is set, it drops script
			// assemblies whose name contains "Editor" and data-path assemblies with an "Editor"
			// folder in their path.
			var assemblies =
				from assembly in System.AppDomain.CurrentDomain.GetAssemblies()
				where !(assembly is AssemblyBuilder) && (
					assembly.Location.StartsWith(scriptAssemblyPath) && 
					(includeEditorAssemblies || !assembly.FullName.Contains("Editor")) || 
					
					assembly.Location.StartsWith(Application.dataPath) && 
					(includeEditorAssemblies || !assembly.Location.Split(Path.DirectorySeparatorChar).Contains("Editor")))
				select assembly;
			return assemblies;
		}

		public static IEnumerable<Assembly> GetUnityAssemblies(bool includeEditorAssemblies = false)
		{
			// Without editor assemblies, keeps names that start with "UnityEngine"; with them, the
			// test widens to any name starting with "Unity", which also takes in UnityEditor
			// assemblies.
			var assemblies =
				from assembly in System.AppDomain.CurrentDomain.GetAssemblies()
				where !(assembly is AssemblyBuilder) && (!includeEditorAssemblies ?  assembly.FullName.StartsWith("UnityEngine") : assembly.FullName.StartsWith("Unity"))
				select assembly;
			return assemblies;
		}
	}
}
