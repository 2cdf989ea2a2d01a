using System;
using System.Diagnostics;
using Raltebex.Serialization;
using Happy;
using Happy.Extensions;
using Happy.GraphEditor;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Raltebex.Graph
{
	/// <summary>
	/// A graph pin that carries a signal, a data value or a function. Only input data pins whose
	/// type LiteralValue supports hold a value container of their own.
	/// </summary>
	public class FractionPin : GraphPin
    {
		[SerializeField]
		protected FractionPinType _pinType;

		[SerializeField]
		protected TypeReference _dataTypeRef;

		[SerializeField]
		protected SerializableObject _valueContainer;

        /// <summary>
        /// Gets this pin's type.
        /// </summary>
        /// <value>The type of the pin.</value>
        public FractionPinType PinType { get { return _pinType; } }

		/// <summary>
		/// Gets a <see cref="Boolean"/> value that specifies whether this pin is a signal pin or not.
		/// </summary>
		public bool IsSignalPin
		{
			get { return PinType == FractionPinType.Signal; }
		}

		/// <summary>
		/// Gets a <see cref="Boolean"/> value that specifies whether this pin is a data pin or not.
		/// </summary>
		public bool IsDataPin
		{
			get { return PinType == FractionPinType.Data; }
		}

		/// <summary>
		/// Gets a <see cref="Boolean"/> value that specifies whether this pin is a function pin or not.
		/// </summary>
		public bool IsFunctionPin
		{
			get { return PinType == FractionPinType.Function; }
		}

		/// <summary>
		/// Gets the <see cref="FractionNode"/> in which this pin belongs to.
		/// </summary>
		public FractionNode Node
		{
			get { return (FractionNode) Owner; }
		}

		/// <summary>
		/// Gets the <see cref="Type"/> of data passed via this GraphPin.
		/// </summary>
		public Type DataType
		{
			get { return _dataTypeRef.Type; }
		}

        /// <summary>
        /// Created lazily for pins that can hold a default value, so a pin loaded with a missing or
        /// typeless container gets a fresh one for DataType. Other pins return whatever was
        /// serialized, which may be null.
        /// </summary>
        public SerializableObject ValueContainer
        {
            get
            {
                if (CanHaveDefaultValue)
                {
                    if (_valueContainer == null || _valueContainer.ObjectType == null)
                    {
                        _valueContainer = new SerializableObject(DataType);
                    }
                }
                return _valueContainer;
            }
        }

        public virtual object Value
        {
            get
            {
                // A null value is replaced by the type's default before reading. ResetValue leaves
                // types that are neither value types nor strings as null.
                if (CanHaveDefaultValue && ValueContainer.Value == null)
                {
                    ResetValue();
                }

                return ValueContainer == null ? null : ValueContainer.Value;
            }
            set
            {
                // Pins without a container, such as signal pins or outputs, reject assignment.
                if (ValueContainer == null)
                {
                    throw new InvalidOperationException("Cannot assign value on this pin.");
                }

                ValueContainer.Value = value;
            }
        }

		public virtual bool CanHaveDefaultValue
		{
			get { return IsDataPin && IsInput && LiteralValue.IsSupportedType(DataType); }
		}

	    public virtual void Init(GraphPinDirection direction, string displayName, string identifier, FractionPinType pinType, GraphNode owner, Type dataType)
	    {
			base.Init(direction, displayName, identifier, owner);

			_pinType = pinType;

		    if (pinType == FractionPinType.Data)
		    {
			    // Only data pins store dataType, so the typeof(Delegate) passed in by FunctionPin
			    // is not kept.
			    _dataTypeRef = (TypeReference) dataType;

			    // Relies on _pinType and _dataTypeRef being set just above.
			    if (CanHaveDefaultValue)
			    {
				    _valueContainer = new SerializableObject(DataType);
			    }
		    }
    	}

        /// <summary>
        /// Value types get their zero instance (0 for int), and strings get an empty string.
        /// </summary>
        private void ResetValue()
        {
            if (DataType.IsValueType)
            {
                Value = Activator.CreateInstance(DataType);
            }
            else if (DataType.IsString())
            {
                Value = string.Empty;
            }
        }

		/// <summary>
		/// Sealed and throwing so that every pin gets a pin type through the overload above.
		/// </summary>
		sealed public override void Init(GraphPinDirection direction, string displayName, string identifier, GraphNode owner)
		{
			throw new NotSupportedException("Using the base class Init function. Use the overload with a FractionPinType instead");
		}
	}
}
