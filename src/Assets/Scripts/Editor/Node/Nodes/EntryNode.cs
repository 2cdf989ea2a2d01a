using System.Reflection;
using UnityEngine;
using Happy.GraphEditor;

namespace Raltebex.Graph
{
	/// <summary>
	/// Function that represents an entry node (ie: start of a function graph).
	/// 
	/// Each entry node represents either a macro or a function or an event.
	/// </summary>
	public abstract class EntryNode : FractionNode
	{
		/// <summary>
		/// Symbols that contain variables created by this script function.
		/// </summary>
		protected ScriptSymbol[] _output;

		/// <summary>
		/// Return the first connected <c>Signal</c> output.
		/// </summary>
		public abstract FractionPin StartPin { get; }

		/// <summary>
		/// The name of the generated script function.
		/// </summary>
		public abstract string FunctionName { get; }


		/// <summary>
		/// Returns the function signature represented by this entry node.
		/// </summary>
		/// <returns>The MethodInfo object.</returns>
		public abstract MethodInfo GetFunctionSignature();

		protected EntryNode()
		{ }

		/// <summary>
		/// Variables used to control the bytecode used by Fraction.
		/// </summary>
		public ScriptSymbol[] Output
		{
			// Null until a subclass fills it. EventNode builds it in BeforeCompile, one symbol per
			// data output pin and in the same order. The array itself is returned, not a copy.
			get { return _output; }
		}
	}
}
