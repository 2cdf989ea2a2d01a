using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Happy.Utils;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Collections;

namespace Happy.GraphEditor
{
	/// <summary>
	/// A node that exists inside a <see cref="GraphGuide"/>.
	/// </summary>
	public class GraphNode : ScriptableCompoundObject
    {
	    #region -- NESTED TYPES ----------------------------------------

        /// <summary>
        /// Handlers receive the node with its previous and new positions.
        /// </summary>
        public delegate void PositionChangeDelegate(GraphNode node, Vector2 oldPos, Vector2 newPos);

        #endregion

	    #region -- FIELDS ----------------------------------------------

		[SerializeField]
		private Vector2 _position;

		[SerializeField]
		private string _displayName;

	    private PositionChangeDelegate PositionChanged_;

		[SerializeField]
		private List<GraphPin> _pins = new List<GraphPin>();

	    #endregion

	    #region -- MANIPULATORS ----------------------------------------

		/// <summary>
		/// Raised whenever the position of this node changes.
		/// </summary>
		public event PositionChangeDelegate PositionChanged
		{
			// Synchronized locks on the instance so that concurrent subscriptions don't drop
			// handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				PositionChanged_ += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				PositionChanged_ -= value;
			}
		}

	    /// <summary>
	    /// Gets or sets the position of this node.
	    /// </summary>
	    public Vector2 Position
	    {
		    get { return _position; }

		    set
		    {
			    // Raised before the field is updated, so handlers that read Position still see the
			    // old value. Assigning an equal position raises nothing.
			    if (value != _position && PositionChanged_ != null)
			    {
				    PositionChanged_(this, Position, value);
			    }

			    _position = value;
		    }
	    }

		/// <summary>
		/// Gets the title of this node that will be displayed on the UI.
		/// </summary>
		public virtual string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

	    /// <summary>
	    /// Gets a <see cref="Boolean"/> value that specifies whether the node can be copied or not.
	    /// </summary>
	    public virtual bool CanBeCopied
	    {
		    get { return true; }
	    }

	    /// <summary>
	    /// Gets a <see cref="Boolean"/> value that specifies whether the node can be deleted or not.
	    /// </summary>
	    public virtual bool CanBeDeleted
	    {
		    get { return true; }
	    }

	    /// <summary>
		/// Gets an <see cref="IEnumerable{GraphPin}"/> of <see cref="GraphPin"/> objects representing all
		/// the pins that exist on this node.
		/// </summary>
		public IEnumerable<GraphPin> Pins
		{
			// Returns the live list. Adding or removing pins while enumerating it throws.
			get { return _pins; }
		}

	    /// <summary>
	    /// Gets how many <see cref="GraphPin">pins</see> are registered with this node.
	    /// </summary>
	    public int NumPins
	    {
		    get { return _pins.Count; }
	    }

	    /// <summary>
		/// Gets all pins in this node that have a specified <see cref="GraphPin.Identifier"/>.
		/// </summary>
		/// <param name="identifier">The id of the pins to retrieve.</param>
		/// <returns>An <see cref="IEnumerable{GraphPin}"/> of pins with the specified identifier.</returns>
		public IEnumerable<GraphPin> GetPinsByIdentifier(string identifier)
		{
			return Pins.Where(x => x.Identifier == identifier);
		}

		/// <summary>
		/// Gets the first pin that has the specified <see cref="GraphPin.Identifier"/>.
		/// </summary>
		/// <param name="identifier">The id of the pin to retrieve.</param>
		/// <returns>A <see cref="GraphPin"/> object if it was found; <see langword="null"/> otherwise.</returns>
		public GraphPin GetFirstPinWithIdentifier(string identifier)
		{
			// When several pins share an identifier, the first one registered wins. Returns null
			// if none matches.
			return _pins.Find(x => x.Identifier == identifier);
		}

		/// <summary>
		/// Gets all pins in this node that have a specified <see cref="GraphPin.Identifier"/> and
		/// are of the specified type.
		/// </summary>
		/// <param name="identifier">The id of the pins to retrieve.</param>
		/// <returns>An <see cref="IEnumerable{GraphPin}"/> of pins with the specified identifier.</returns>
		public IEnumerable<T> GetPinsByIdentifier<T>(string identifier) where T : GraphPin
		{
			// Cast throws on the first matching pin that isn't a T instead of skipping it.
			return Pins.Where(x => x.Identifier == identifier).Cast<T>();
		}

		/// <summary>
		/// Gets the first pin that has the specified <see cref="GraphPin.Identifier"/> and is of the
		/// specified type.
		/// </summary>
		/// <param name="identifier">The id of the pins to retrieve.</param>
		/// <returns>The pin of the specified type if it was found; <see langword="null"/> otherwise.</returns>
		public T GetFirstPinWithIdentifier<T>(string identifier) where T : GraphPin
		{
			// The cast throws if the first match is a different pin type. A missing pin gives
			// null.
			return (T) _pins.Find(x => x.Identifier == identifier);
		}

		/// <summary>
		/// Removes all pin connections from all pins in this node.
		/// </summary>
		public void RemoveAllConnections()
		{
			// Each pin's RemoveAllConnections also updates the pins on the other end, which may
			// belong to other nodes.
			foreach (GraphPin pin in Pins)
			{
				pin.RemoveAllConnections();
			}
		}


		/// <summary>
		/// Registers the specified pin with this node.
		/// </summary>
		/// <param name="newPin">The pin to register.</param>
		protected void AddPin(GraphPin newPin)
		{
			// Pins are tracked both as children and in _pins, and AddPin and RemovePin keep the
			// two in step. Duplicates are not checked.
			AddChild(newPin);
			_pins.Add(newPin);
		}

		/// <summary>
		/// Unregisters the specified pin from this node.
		/// </summary>
		/// <param name="pin">The pin to unregister.</param>
		protected void RemovePin(GraphPin pin)
		{
			// Removal runs in the reverse order of AddPin.
			_pins.Remove(pin);
			RemoveChild(pin);
		}
		
	    #endregion
    }
}
