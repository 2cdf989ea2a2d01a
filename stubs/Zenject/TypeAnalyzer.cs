// Replacement for Zenject (2.x API): reads (once per type) how a type is built and injected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
	/// <summary>What the container needs to know of a type: its constructor, its [Inject] members, its [PostInject] methods.</summary>
	public class ZenjectTypeInfo
	{
		internal readonly Type Type;
		/// <summary>The [Inject] constructor, else the only public one, else the only one; null if none or ambiguous.</summary>
		internal readonly ConstructorInfo Constructor;
		/// <summary>[Inject] fields and properties, of the type and its base classes (base first), any visibility.</summary>
		internal readonly List<MemberInfo> InjectMembers = new List<MemberInfo>();
		/// <summary>[PostInject] methods, base classes first, each overridden method once.</summary>
		internal readonly List<MethodInfo> PostInjectMethods = new List<MethodInfo>();

		internal ZenjectTypeInfo(Type type)
		{
			Type = type;
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			if (!type.IsAbstract)
			{
				var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				var marked = ctors.Where(c => c.IsDefined(typeof(InjectAttribute), false)).ToArray();
				var pub = ctors.Where(c => c.IsPublic).ToArray();
				var chosen = marked.Length > 0 ? marked : pub.Length > 0 ? pub : ctors;
				if (chosen.Length == 1) Constructor = chosen[0];
			}
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			var seenMethods = new HashSet<MethodInfo>();
			foreach (var t in chain)
			{
				InjectMembers.AddRange(t.GetFields(all).Where(f => f.IsDefined(typeof(InjectAttribute), false)));
				InjectMembers.AddRange(t.GetProperties(all).Where(p => p.IsDefined(typeof(InjectAttribute), false)));
				foreach (var m in t.GetMethods(all).Where(m => m.IsDefined(typeof(PostInjectAttribute), false)))
					if (seenMethods.Add(m.GetBaseDefinition())) PostInjectMethods.Add(m);
			}
		}

		internal ParameterInfo[] ConstructorParameters
		{
			get { return Constructor == null ? new ParameterInfo[0] : Constructor.GetParameters(); }
		}

		internal static Type MemberType(MemberInfo member)
		{
			var field = member as FieldInfo;
			return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
		}

		internal static void SetMember(MemberInfo member, object target, object value)
		{
			var field = member as FieldInfo;
			if (field != null) field.SetValue(target, value);
			else ((PropertyInfo)member).SetValue(target, value);
		}
	}

	/// <summary>Reflection cache of the container; calling GetInfo early reads a type ahead of its first use.</summary>
	public static class TypeAnalyzer
	{
		static readonly Dictionary<Type, ZenjectTypeInfo> _infos = new Dictionary<Type, ZenjectTypeInfo>();

		public static ZenjectTypeInfo GetInfo(Type type)
		{
			ZenjectTypeInfo info;
			if (!_infos.TryGetValue(type, out info))
			{
				info = new ZenjectTypeInfo(type);
				_infos[type] = info;
			}
			return info;
		}
	}
}
