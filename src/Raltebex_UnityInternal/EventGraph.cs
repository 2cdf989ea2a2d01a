/*
 * Keeps a second serialized list that holds only the EventNode members of the graph, beside the
 * base node list. Every AddNode and RemoveNode call updates both lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Raltebex.Graph
{
	public class EventGraph : FractionGraph
	{
		[SerializeField]
		protected List<EventNode> _events;

		public IEnumerable<EventNode> EventNodes
		{
			get { return _events; }
		}

		public override FractionGraphType GraphType { get { return FractionGraphType.EventGraph; } }

		public override void AddNode(FractionNode node)
		{
			base.AddNode(node);
			// The base call runs first, so NodeAdded subscribers fire before the node appears in
			// EventNodes.
			if (node is EventNode)
			{
				_events.Add((EventNode)node);
			}
		}

		public override void RemoveNode(FractionNode node)
		{
			if (node is EventNode)
			{
				_events.Remove((EventNode)node);
			}
			base.RemoveNode(node);
		}

		protected override void Reset()
		{
			base.Reset();
			_events = new List<EventNode>();
		}
	}
}
