using System;
using System.Reflection;
using Happy.GraphEditor;

namespace Raltebex.Graph
{
	/// <summary>
	/// Function that represents an entry node (ie: start of a function graph).
	/// 
	/// Each entry node represents either a macro or a function or an event.
	/// </summary>
	[FractionNodeType(HideInLibrary = true)]
	public class FunctionEntryNode : EntryNode
	{
		public FunctionEntryNode()
		{
		}

		/// <summary>
		/// Unique Function ID that represents this function.
		/// </summary>
		public override string FunctionName
		{
			// The function takes its graph's name, so renaming the graph renames the function.
			// Graph must be set.
			get { return this.Graph.Name; }
		}

		/// <summary>
		/// An entry node must be in every graph.
		/// </summary>
		public override bool CanBeCopied
		{
			get { return false; }
		}

		/// <summary>
		/// An entry node must be in every graph.
		/// </summary>
		public override bool CanBeDeleted
		{
			get { return false; }
		}

		/// <summary>
		/// Entry nodes have no input.
		/// </summary>
		public override void InitializePins()
		{
		}

		/// <summary>
		/// Not supported for function entry nodes.
		/// </summary>
		public override FractionPin StartPin
		{
			// Code that handles EntryNode generically must not read StartPin on this subclass.
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Returns the function signature represented by this entry node.
		/// </summary>
		/// <returns>Always null.</returns>
		public override MethodInfo GetFunctionSignature()
		{
			// FunctionGraph.GetFunctionSignature returns this result unchanged.
			return null;
		}
	}
}
