/*
 * Serialized class description that exposes its runtime type, variables and functions through the
 * CompiledScriptClass contract, with lookups done by exact name over the stored lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Happy;

namespace Raltebex
{
	public class CILClass : CompiledScriptClass
	{
		[SerializeField] private TypeReference _typeRef;

		[SerializeField] private List<CILVariable> _variables;

		[SerializeField] private List<CILFunction> _functions;

		public override Type RuntimeType
		{
			get
			{
				return _typeRef.Type;
			}
		}

		public override IEnumerable<ScriptVariable> Variables
		{
			get
			{
				return _variables;
			}
		}

		public override IEnumerable<ScriptFunction> Functions
		{
			get
			{
				return _functions;
			}
		}
		
		public override ScriptVariable GetVariable(string name)
		{
			// Linear search that returns null when no name matches and the first entry when names
			// repeat.
			return _variables.Find(x => x.Name == name);
		}

		public override ScriptFunction GetFunction(string name)
		{
			return _functions.Find(x => x.Name == name);
		}
	}
}
