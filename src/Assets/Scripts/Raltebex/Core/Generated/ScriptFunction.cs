/*
 * Base for callable script functions. It stores a name, an optional event to handle and a
 * coroutine flag, and leaves invocation to Call in subclasses.
 */
using Happy;
using UnityEngine;

namespace Raltebex
{
	public abstract class ScriptFunction
	{
		[SerializeField] private string _name;

		[SerializeField] private EventReference _eventToHandle;

		[SerializeField] private bool _isCoroutine;

		public abstract void Call(object instance, object[] arguments);

		public ScriptFunction(string name, EventReference eventToHandle, bool isCoroutine)
		{
			_name = name;
			_eventToHandle = eventToHandle;
			_isCoroutine = isCoroutine;
		}

		public string Name
		{
			get { return _name; }
		}

		public bool IsEventHandler
		{
			// A function counts as an event handler exactly when an event reference is set.
			get { return _eventToHandle != null;  }
		}

		public EventReference EventToHandle
		{
			get { return _eventToHandle; }
		}

		public bool IsCoroutine
		{
			get { return _isCoroutine; }
		}
	}
}
