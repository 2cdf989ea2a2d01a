/*
 * Library entry holding only a node type and a reflected event; name, description, keywords and
 * category stay null.
 */
using System;
using System.Reflection;

namespace Raltebex.Graph
{
	public class EventModifyNodeInfo : NodeInfo
	{
		public EventModifyNodeInfo(Type nodeType, EventInfo evt)
			: base(nodeType, null, null, null, null, false)
		{
			Event = evt;
		}

		public EventInfo Event { get; private set; }
	}
}
