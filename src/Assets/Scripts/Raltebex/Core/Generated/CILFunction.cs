/*
 * Script function backed by a reflected method, which Call invokes on the given instance with the
 * given arguments.
 */
using Happy;
using System;
using UnityEngine;

namespace Raltebex
{
	[Serializable]
	public class CILFunction : ScriptFunction
	{
		[SerializeField] private MethodReference Function;

		public CILFunction(string name, MethodReference generatedFunction, EventReference eventToHandle, bool isCoroutine)
			: base(name, eventToHandle, isCoroutine)
		{
			Function = generatedFunction;
		}

		public override void Call(object instance, object[] arguments)
		{
			// Any return value is discarded.
			Function.Method.Invoke(instance , arguments);
		}
	}
}
