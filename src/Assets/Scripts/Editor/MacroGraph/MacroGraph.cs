namespace Raltebex.Graph
{
	/// <summary>
	/// Graph containing "Macro" nodes that can be called like functions,
	/// but where all execution is inlined directly.
	/// </summary>
	public class MacroGraph : FractionGraph
	{
		/// <summary>
		/// The graph's type (for serialization)
		/// </summary>
		public override FractionGraphType GraphType
		{
			// This is the only member the class overrides. Otherwise it behaves as a plain
			// FractionGraph.
			get { return FractionGraphType.MacroGraph; }
		}
	}
}
