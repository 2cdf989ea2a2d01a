/*
 * Builds an empty graph of the requested kind as a ScriptableObject, names it after the enum
 * member and hides it in the hierarchy. An unknown kind logs an error and returns null.
 */
using UnityEngine;

namespace Raltebex.Graph
{
	public static class FractionGraphFactory
	{
		/// <summary>
		/// Creates a graph based on the type specified.
		/// </summary>
		/// <param name="graphType">Graph type to create</param>
		public static FractionGraph CreateGraph(FractionGraphType graphType)
		{
			FractionGraph graph = null;
			switch (graphType)
			{
				case FractionGraphType.EventGraph:
					graph = ScriptableObject.CreateInstance<EventGraph>();
					break;
				case FractionGraphType.MacroGraph:
					graph = ScriptableObject.CreateInstance<MacroGraph>();
					break;
				case FractionGraphType.FunctionGraph:
					graph = ScriptableObject.CreateInstance<FunctionGraph>();
					break;
				default:
					Debug.LogError("Unable to create FractionGraph. Unknown type " + graphType);
					return null;
			}
			// ToString("g") yields the member name, for example EventGraph, which becomes the
			// graph's initial Name.
			graph.name = graphType.ToString("g");
			graph.hideFlags = HideFlags.HideInHierarchy;
			return graph;
		}
	}
}
