/*
 * Keeps an event as its declaring type plus name, so it can be serialized. The event is looked up
 * again by reflection each time Event is read.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Happy
{
	/// <summary>
	/// A serializable reference to an event, kept by its declaring type and name.
	/// </summary>
	[Serializable]
	public class EventReference
	{
		[SerializeField] private TypeReference _declaringType;
		[SerializeField] private string _name;

		public EventReference(EventInfo evt)
		{
			_declaringType = evt.DeclaringType;
			_name = evt.Name;
		}

		public EventInfo Event
		{
			get
			{
				Type declaringType = _declaringType.Type;
				// Any public or non-public, instance or static event of that name matches. The
				// result is null if the type no longer resolves or has no such event.
				return declaringType != null ? declaringType.GetEvent(_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static) : null;
			}
		}

		public static implicit operator EventReference(EventInfo evt)
		{
			return evt != null ? new EventReference(evt) : null;
		}
	}
}
