using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Happy.Utils;

namespace Happy.GraphEditor
{
	/// <summary>
	/// A pin on a <see cref="GraphNode"/> that can be connected to other pins.
	/// </summary>
	public class GraphPin : ScriptableCompoundObject
	{
		#region -- NESTED TYPES ----------------------------------------

		/// <summary>
		/// Handlers receive the pin raising the event first and the pin on the other end second.
		/// </summary>
		public delegate void ConnectionChangeDelegate(GraphPin from, GraphPin to);

		#endregion

		#region -- FIELDS ----------------------------------------------

		[SerializeField]
		protected string _displayName;

		[SerializeField]
		protected List<GraphPin> _connectedPins;

		[SerializeField]
		protected GraphPinDirection _direction;

		[SerializeField]
		protected string _identifier;

		[SerializeField]
		protected GraphNode _owner;

		private ConnectionChangeDelegate ConnectionAdded_;

		private ConnectionChangeDelegate ConnectionRemoved_;

		#endregion

		#region -- MANIPULATORS ----------------------------------------

		/// <summary>
		/// Raised whenever a connection is added to this pin.
		/// </summary>
		public event ConnectionChangeDelegate ConnectionAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ConnectionAdded_ += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ConnectionAdded_ -= value;
			}
		}

		/// <summary>
		/// Raised whenever a connection is removed from this pin.
		/// </summary>
		public event ConnectionChangeDelegate ConnectionRemoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ConnectionRemoved_ += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ConnectionRemoved_ -= value;
			}
		}

		/// <summary>
		/// Gets or sets the name of this pin displayed on the UI.
		/// </summary>
		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

		/// <summary>
		/// Gets all the pins this pin is connected to.
		/// </summary>
		public IEnumerable<GraphPin> ConnectedPins
		{
			get { return _connectedPins; }
		}

		/// <summary>
		/// Gets the first connected pin, or <see langword="null"/> if this pin is not connected.
		/// </summary>
		public GraphPin FirstConnectedPin
		{
			get { return !IsConnected ? null : _connectedPins[0]; }
		}

		/// <summary>
		/// Gets a value that specifies whether this pin has any connections.
		/// </summary>
		public bool IsConnected
		{
			get { return _connectedPins.Count != 0; }
		}

		/// <summary>
		/// Gets the number of connections of this pin.
		/// </summary>
		public int NumConnections
		{
			get { return _connectedPins.Count; }
		}

		/// <summary>
		/// Gets the direction of this pin.
		/// </summary>
		public GraphPinDirection Direction
		{
			get { return _direction; }
		}

		/// <summary>
		/// Gets the identifier of this pin.
		/// </summary>
		public string Identifier
		{
			get { return _identifier; }
		}

		/// <summary>
		/// Gets the node this pin belongs to.
		/// </summary>
		public GraphNode Owner
		{
			get { return _owner; }
		}

		public bool IsInput
		{
			get { return Direction == GraphPinDirection.Input; }
		}

		public bool IsOutput
		{
			get { return Direction == GraphPinDirection.Output; }
		}

		/// <summary>
		/// Must run before any connection member is used, because they all read _connectedPins,
		/// which is created here. Calling it again drops this side's links only.
		/// </summary>
		public virtual void Init(GraphPinDirection direction, string displayName, string identifier, GraphNode owner)
		{
			_displayName = displayName;
			_connectedPins = new List<GraphPin>();
			_direction = direction;
			_identifier = identifier;
			_owner = owner;
		}

		/// <summary>
		/// Connects this pin to the specified pin in both directions.
		/// </summary>
		public virtual void ConnectTo(GraphPin toPin)
		{
			// Connections are symmetric, so both lists are updated. An existing link is ignored,
			// so it is never duplicated or announced twice. Only this side's list is checked.
			if (_connectedPins.Contains(toPin))
			{
				return;
			}

			_connectedPins.Add(toPin);
			toPin._connectedPins.Add(this);

			// Each side raises its own event with itself as the first argument, after both lists
			// are updated.
			if (ConnectionAdded_ != null)
			{
				ConnectionAdded_(this, toPin);
			}

			if (toPin.ConnectionAdded_ != null)
			{
				toPin.ConnectionAdded_(toPin, this);
			}
		}

		/// <summary>
		/// Removes the connection between this pin and the specified pin.
		/// </summary>
		public virtual void RemoveConnectionTo(GraphPin toPin)
		{
			// Mirrors ConnectTo: both lists shrink, then each side raises its own event.
			if (!_connectedPins.Contains(toPin))
			{
				return;
			}

			_connectedPins.Remove(toPin);
			toPin._connectedPins.Remove(this);

			if (ConnectionRemoved_ != null)
			{
				ConnectionRemoved_(this, toPin);
			}

			if (toPin.ConnectionRemoved_ != null)
			{
				toPin.ConnectionRemoved_(toPin, this);
			}
		}

		/// <summary>
		/// Removes connections to pins that no longer exist or are not connected back to this pin.
		/// </summary>
		public void RemoveInvalidConnections()
		{
			// Drops destroyed pins and one-sided links, where the other pin no longer lists this
			// one. Raises no events.
			_connectedPins.RemoveAll(otherPin => otherPin == null || !otherPin._connectedPins.Contains(this));
		}

		/// <summary>
		/// Removes all connections of this pin.
		/// </summary>
		public void RemoveAllConnections()
		{
			// Copies the list first because RemoveConnectionTo modifies _connectedPins during the
			// loop.
			GraphPin[] pins = _connectedPins.ToArray();
			foreach (GraphPin pin in pins)
			{
				RemoveConnectionTo(pin);
			}
		}

		#endregion
	}
}
