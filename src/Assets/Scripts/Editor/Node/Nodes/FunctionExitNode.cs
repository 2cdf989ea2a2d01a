using Happy.GraphEditor;

namespace Raltebex.Graph
{
	/// <summary>
	/// Represents the end of a function graph.
	/// 
	/// Each graph must contain a FunctionExitNode.
	/// </summary>
	[FractionNodeType(HideInLibrary = true)]
	public class FunctionExitNode : ExitNode
	{
		/// <summary>
		/// Inherits ExitNode's empty InitializePins, so it is created without pins.
		/// </summary>
		public FunctionExitNode()
		{
		}

		/// <summary>
		/// An exit node must be in every graph.
		/// </summary>
		public override bool CanBeCopied
		{
			get { return false; }
		}

		/// <summary>
		/// An exit node must be in every graph.
		/// </summary>
		public override bool CanBeDeleted
		{
			get { return false; }
		}
	}
}
