/*
 * Holds one scripted class as a serialized object: its event, macro and function graphs, its
 * class-level variables, a script backend and a compiled result. The graph and variable getters
 * hand out the live lists, not copies. Callers add or remove entries directly on them, and those
 * edits change this object's serialized state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Raltebex.Graph;
using Happy.Utils;

namespace Raltebex
{
	[AddComponentMenu("")]
	public class FractionClass : ScriptableCompoundObject
	{
		#region Graphs

		public event Action<FractionGraph> GraphAdded;
		public event Action<FractionGraph> GraphRemoved;

		[SerializeField]
		private List<EventGraph> _eventGraphs;

		public List<EventGraph> EventGraphs
		{
			get { return _eventGraphs; }
		}

		[SerializeField]
		private List<MacroGraph> _macroGraphs;

		public List<MacroGraph> MacroGraphs
		{
			get { return _macroGraphs; }
		}

		[SerializeField]
		private List<FunctionGraph> _functionGraphs;

		public List<FunctionGraph> FunctionGraphs
		{
			get { return _functionGraphs; }
		}
		#endregion

		#region Variables

		[SerializeField]
		private List<VariableInfo> _variables;

		public List<VariableInfo> Variables
		{
			get { return _variables; }
		}

		#endregion

		#region Backend

		[SerializeField]
		private ScriptBackend _backend;

		public ScriptBackend Backend
		{
			get { return _backend; }
			set { _backend = value; }
		}

		[SerializeField]
		private CompiledScriptClass _compiledClass;

		/// <summary>
		/// Read-only here: nothing in this class assigns _compiledClass, so its value comes from
		/// serialization.
		/// </summary>
		public CompiledScriptClass CompiledClass
		{
			get { return _compiledClass; }
		}

		#endregion

		/// <summary>
		/// Gets the name of the class. This correlates to the name of the file.
		/// </summary>
		public string ClassName { get { return name; } }
	}
}
