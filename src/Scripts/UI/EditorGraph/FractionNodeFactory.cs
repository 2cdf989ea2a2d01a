using System;
using UnityEngine;

namespace Raltebex.Graph
{
	public static class FractionNodeFactory
	{
		/// <summary>
		/// Creates a node based on the type specified.
		/// </summary>
		/// <param name="nodeInfo">Node type to create</param>
		public static FractionNode CreateNode(NodeInfo nodeInfo)
		{
			Type type = nodeInfo.Type;
			// Throws InvalidCastException if nodeInfo.Type does not derive from FractionNode. The
			// name and flags are set before SetupNode runs.
			FractionNode node = (FractionNode)ScriptableObject.CreateInstance(type);
			node.hideFlags = HideFlags.HideInHierarchy;
			node.name = nodeInfo.DisplayName;
			node.SetupNode(nodeInfo);
			return node;
		}
	}
}
