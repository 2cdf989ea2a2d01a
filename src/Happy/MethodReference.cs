/*
 * Keeps a method as its declaring type, name and parameter types, so it can be serialized. Method
 * resolves it again by reflection on every read.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Happy
{
	/// <summary>
	/// A serializable reference to a method, kept by its declaring type, name and parameter types.
	/// </summary>
	[Serializable]
	public class MethodReference
	{
		private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		[SerializeField] private TypeReference _declaringType;
		[SerializeField] private string _name;
		[SerializeField] private TypeReference[] _parameterTypes;

		public MethodReference(MethodInfo method)
		{
			_declaringType = method.DeclaringType;
			_name = method.Name;
			// The parameter types are recorded so that overloads with the same name can be told
			// apart on lookup.
			_parameterTypes = method.GetParameters().Select(p => (TypeReference)p.ParameterType).ToArray();
		}

		public MethodInfo Method
		{
			get
			{
				Type declaringType = _declaringType.Type;
				Type[] parameterTypes = _parameterTypes.Select(t => t.Type).ToArray();
				// A type that no longer resolves gives null instead of passing a null element to
				// GetMethod, which would throw.
				if (declaringType == null || parameterTypes.Contains(null))
				{
					return null;
				}
				return declaringType.GetMethod(_name, MemberFlags, null, parameterTypes, null);
			}
		}

		public bool IsValid
		{
			// This repeats the whole reflection lookup on each call.
			get { return Method != null; }
		}

		public static implicit operator MethodReference(MethodInfo method)
		{
			// A null method maps to a null reference, so the constructor never sees null.
			return method != null ? new MethodReference(method) : null;
		}
	}
}
