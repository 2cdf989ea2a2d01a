using Happy.GraphEditor;

namespace Raltebex.Graph
{
	/// <summary>
	/// Provides the base class that represents a return statement in function and macro graphs.
	/// </summary>
	public abstract class ExitNode : FractionNode
	{
		protected ScriptSymbol[] _input;

		protected ExitNode()
		{
		}

		/// <summary>
		/// Variables that this exit node takes as input.
		/// </summary>
		public ScriptSymbol[] Input
		{
			get { return _input; }
		}

		public override void SetupNode(NodeInfo data)
		{
			base.SetupNode(data);
		}

		/// <summary>
		/// Adds no pins. FunctionExitNode does not override this, so it is created without pins.
		/// </summary>
		public override void InitializePins()
		{
		}
	}
}
