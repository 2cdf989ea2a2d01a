// Replacement for Zenject (2.x API): the attributes that mark what the container injects.
using System;

namespace Zenject
{
	/// <summary>Marks a field or property to fill from the container, or the constructor it must use.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Constructor)]
	public class InjectAttribute : Attribute
	{
	}

	/// <summary>Marks a parameterless method the container calls once the object's fields are injected.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class PostInjectAttribute : Attribute
	{
	}
}
