/*
 * Base for nodes that let the user add and remove pins. Pins made through AddUserPin are tracked
 * in a serialized list, and RemoveUserPin only removes pins found in that list, so pins the node
 * created itself are left alone.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Raltebex.Graph
{
	/// <summary>
	/// Provides partial implementations of code for adding/removing pins.
	/// </summary>
	public abstract class EditableNode : FractionNode
	{
		/// <summary>
		/// Bit flags so that pin kinds can be combined, for example SignalInput | DataInput is 5.
		/// </summary>
		[Flags]
		public enum EditablePinTypes
		{
			None = 0,
			SignalInput = 1 << 0,
			SignalOutput = 1 << 1,
			DataInput = 1 << 2,
			DataOutput = 1 << 3,
		}

		[SerializeField] private EditablePinTypes AllowedPins;

		[SerializeField] private List<FractionPin> _userCreatedPins = new List<FractionPin>();

		protected EditableNode() { }

		public List<FractionPin> UserCreatedPins
		{
			get { return _userCreatedPins; }
		}

		public virtual FractionPin AddUserPin(Happy.GraphEditor.GraphPinDirection direction, FractionPinType pinType, string displayName, string identifier, Type dataType)
		{
			FractionPin pin = AddPin(direction, displayName, identifier, pinType, dataType);
			_userCreatedPins.Add(pin);
			return pin;
		}

		public virtual void RemoveUserPin(FractionPin pin)
		{
			if (UserCreatedPins.Remove(pin))
			{
				RemovePin(pin);
			}
		}
	}
}
