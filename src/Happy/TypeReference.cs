using System;
using UnityEngine;

namespace Happy
{
	/// <summary>
	/// A serializable reference to a type, kept by its assembly-qualified name.
	/// </summary>
	[Serializable]
	public class TypeReference
	{
		[SerializeField] private string _typeName;

		public TypeReference(Type type)
		{
			_typeName = type != null ? type.AssemblyQualifiedName : null;
		}

		public Type Type
		{
			// Resolved anew on each read; null if no type by that name is found.
			get { return _typeName != null ? Type.GetType(_typeName) : null; }
		}

		public static implicit operator TypeReference(Type type)
		{
			return type != null ? new TypeReference(type) : null;
		}
	}
}
