using System.Reflection;

using UnityEngine;

using Happy.GraphEditor;

namespace Raltebex.Graph
{
	/// <summary>
	/// Graph containing "Function" nodes that can be used as building
	/// blocks for larger programs; also the authoring mechanism for
	/// macros.
	/// </summary>
	public class FunctionGraph : FractionGraph
	{
		/// <summary>
		/// The entry node for this graph.
		/// </summary>
		[SerializeField] protected FunctionEntryNode _entryNode;

		/// <summary>
		/// The exit node for this graph.
		/// </summary>
		[SerializeField] protected FunctionExitNode _exitNode;

		[SerializeField] private bool _isPublic; // serialized to preserve setting through assembly reload

		/// <summary>
		/// The graph's entry node. Execution begins here.
		/// </summary>
		public FunctionEntryNode EntryNode
		{
			get { return _entryNode; }
		}

		/// <summary>
		/// The graph's exit node. Execution ends here.
		/// </summary>
		public FunctionExitNode ExitNode
		{
			get { return _exitNode; }
		}

		/// <summary>
		/// Whether or not the function should be publicly accessible.
		/// </summary>
		public bool IsPublic
		{
			get { return _isPublic; }
			set { _isPublic = value; }
		}

		/// <summary>
		/// The graph's type (for serialization)
		/// </summary>
		public override FractionGraphType GraphType
		{
			// A fixed value per subclass, so serialized data can tell a function graph from a
			// macro graph.
			get { return FractionGraphType.FunctionGraph; }
		}

		/// <summary>
		/// The method signature represented by this function graph.
		/// </summary>
		public MethodInfo GetFunctionSignature()
		{
			// Delegates to the entry node, so _entryNode must be assigned first. With a
			// FunctionEntryNode this returns null, because that class always returns null.
			return EntryNode.GetFunctionSignature();
		}

		/// <summary>
		/// Adds no nodes. _entryNode and _exitNode keep whatever was serialized, or stay
		/// unassigned.
		/// </summary>
		public override void CreateDefaultNodes()
		{

		}
	}
}
