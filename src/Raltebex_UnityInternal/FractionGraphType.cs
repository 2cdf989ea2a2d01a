namespace Raltebex.Graph
{
	/// <summary>
	/// The kinds of graph of a fraction class.
	/// </summary>
	public enum FractionGraphType
	{
		EventGraph,
		FunctionGraph,
		MacroGraph
	}
}
