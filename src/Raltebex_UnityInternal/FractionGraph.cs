/*
 * Abstract base for a node graph stored as a Unity-serialized object. It owns a node list and a
 * list of local variables, and each subclass reports its kind through GraphType. AddNode and
 * RemoveNode set or clear a node's Graph and Parent, update the list, then raise NodeAdded or
 * NodeRemoved.
 */
using System.Collections.Generic;
using UnityEngine;
using Happy.Utils;

namespace Raltebex.Graph
{
	public abstract class FractionGraph : ScriptableCompoundObject
	{
		#region Nodes

		public delegate void NodeDelegate(FractionNode node);
		public event NodeDelegate NodeAdded;
		public event NodeDelegate NodeRemoved;

		[SerializeField]
		protected List<FractionNode> _nodes;

		public IEnumerable<FractionNode> Nodes
		{
			get { return _nodes; }
		}

		#endregion

		#region Locals

		[SerializeField]
		protected List<VariableInfo> _locals;

		public IEnumerable<VariableInfo> Locals
		{
			get { return _locals; }
		}

		#endregion

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public FractionClass OwningClass
		{
			// Null when Parent is missing or is not a FractionClass, because of the as cast.
			get { return Parent as FractionClass; }
		}

		public abstract FractionGraphType GraphType { get; }

		/// <summary>
		/// _nodes is allocated in Reset, and this method and RemoveNode use it without a null
		/// check.
		/// </summary>
		public virtual void AddNode(FractionNode node)
		{
			node.Graph = this;
			_nodes.Add(node);
			node.Parent = this;
			// Trigger event
			if (NodeAdded != null)
			{
				NodeAdded(node);
			}
		}

		public virtual void RemoveNode(FractionNode node)
		{
			node.Graph = null;
			_nodes.Remove(node);
			node.Parent = null;
			if (NodeRemoved != null)
			{
				NodeRemoved(node);
			}

		}

		protected virtual void Reset()
		{
			_nodes = new List<FractionNode>();
		}

		public virtual void CreateDefaultNodes()
		{ }

		/// <summary>
		/// The default accepts every node; subclasses may override it to refuse creation.
		/// </summary>
		public virtual bool AllowCreateNode(NodeInfo node)
		{
			return true;
		}
	}
}
