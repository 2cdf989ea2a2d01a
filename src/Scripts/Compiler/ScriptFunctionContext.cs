/*
 * Describes one generated function: its name, input and output symbols, an optional event it
 * handles, a coroutine flag, the expressions it runs and the expressions where subtrees start.
 * Null input or output arrays become empty arrays, so callers can iterate over them without
 * checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Raltebex.Graph;

namespace Raltebex
{
	public class ScriptFunctionContext
	{
		private List<ScriptExpression> _code = new List<ScriptExpression>();
		private List<ScriptExpression> _jumpTableTargets = new List<ScriptExpression>();

		public bool IsCoroutine;

		public ScriptFunctionContext(string name, ScriptSymbol[] inputs, ScriptSymbol[] outputs, System.Reflection.EventInfo eventToHandle, ScriptCompilerContext context)
		{
			Name = name;
			Inputs = inputs ?? new ScriptSymbol[0];
			Outputs = outputs ?? new ScriptSymbol[0];
			EventToHandle = eventToHandle;
			CompilerContext = context;
		}

		public string Name { get; private set; }
		public List<ScriptExpression> Code { get { return _code; } }
		/// <summary>
		/// Exposes _jumpTableTargets itself, so callers fill that list directly.
		/// </summary>
		public List<ScriptExpression> SubtreeStartExpressions { get { return _jumpTableTargets; } }
		public ScriptSymbol[] Inputs { get; private set; }
		public ScriptSymbol[] Outputs { get; private set; }
		public System.Reflection.EventInfo EventToHandle { get; private set; }
		public ScriptCompilerContext CompilerContext { get; private set; }
	}
}
