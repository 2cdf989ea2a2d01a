/*
 * Abstract asset contract for a compiled script: its runtime component type plus lookups by name
 * for its variables and functions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Raltebex
{
	public abstract class CompiledScriptClass : ScriptableObject
	{
		public abstract Type RuntimeType { get; }

		public abstract IEnumerable<ScriptVariable> Variables { get; }

		public abstract IEnumerable<ScriptFunction> Functions { get; }
		
		public abstract ScriptVariable GetVariable(string name);

		public abstract ScriptFunction GetFunction(string name);
	}
}
