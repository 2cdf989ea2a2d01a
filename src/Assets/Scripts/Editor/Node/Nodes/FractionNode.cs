using System;
using System.Linq;
using System.Reflection;
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex.Graph
{
	/// <summary>
	/// Provides a base implementation for nodes.
	/// 
	/// Historically, this actually provides default pins and stuff.
	/// <see cref="InitializePins()" />
	/// </summary>
	public abstract class FractionNode : GraphNode
	{
		[SerializeField] private FractionGraph _graph;

		[TextArea]
		[SerializeField] private string _comment;
		[SerializeField] protected string _description;

		protected FractionNode() { }

		public FractionGraph Graph
		{
			get { return _graph; }
			set { _graph = value; }
		}

		public FractionClass Class
		{
			// Throws if the node has not been assigned to a graph.
			get { return _graph.OwningClass; }
		}

		public string Comment
		{
		    get { return _comment; }
		    set { _comment = value; }
		}

		public virtual string Description { get { return _description; } }

		/// <summary>
		/// Each of these four properties scans all pins and builds a new array on every call. Order
		/// follows Pins, and callers pair pins with symbols by index.
		/// </summary>
		public FractionPin[] SignalInputs
		{
			get { return Pins.Cast<FractionPin>().Where(x => x.Direction == GraphPinDirection.Input && x.PinType == FractionPinType.Signal).ToArray(); }
		}

		public FractionPin[] SignalOutputs
		{
			get { return Pins.Cast<FractionPin>().Where(x => x.Direction == GraphPinDirection.Output && x.PinType == FractionPinType.Signal).ToArray(); }
		}

		public FractionPin[] DataInputs
		{
			get { return Pins.Cast<FractionPin>().Where(x => x.Direction == GraphPinDirection.Input && x.PinType == FractionPinType.Data).ToArray(); }
		}

		public FractionPin[] DataOutputs
		{
			get { return Pins.Cast<FractionPin>().Where(x => x.Direction == GraphPinDirection.Output && x.PinType == FractionPinType.Data).ToArray(); }
		}

		public FractionPin DefaultSignalInput
		{
			// The lookup is by identifier string, so the pin must be created with exactly
			// "DefaultSignalInput", as CreateDefaultSignalPins does.
			get { return this.GetFirstPinWithIdentifier<FractionPin>("DefaultSignalInput"); }
		}

		public FractionPin DefaultSignalOutput
		{
			get { return this.GetFirstPinWithIdentifier<FractionPin>("DefaultSignalOutput"); }
		}

		/// <summary>
		/// Whether or not this node should directly output the result on get instead of calling.
		/// <see cref="FunctionCallNode.IsGetter"/>
		/// </summary>
		public virtual bool IsGetter { get { return false; } }

		/// <summary>
		/// Associate external information with this node.
		/// <see cref="FractionNode.DisplayName"/> <see cref="FractionNode.Description"/>
		/// </summary>
		/// 
		/// <remarks>
		/// DisplayName and Description are assigned from the NodeInfo object.
		/// </remarks>
		public virtual void SetupNode(NodeInfo data)
		{
			// Goes through the virtual DisplayName setter. AddEventHandlerNode discards the value
			// there.
			DisplayName = data.DisplayName;
			_description = data.Description;
		}

		/// <summary>
		/// Called once per graph per instance of a class.
		/// 
		/// This is the last chance to return false from the CanCompile
		/// methods found in ScriptCompilerContext.
		/// </summary>
		/// <param name="context">The context to register functions, symbols, etc, with.</param>
		public virtual void BeforeCompile(ScriptCompilerContext context) { }

		/// <summary>
		/// Called before any calls to Compile().
		/// 
		/// This is the place to defined in the context where the output
		/// pins should be connected to. No code should be emitted here,
		/// but any symbols should be created here and mapped to corresponding
		/// pins.
		/// </summary>
		/// <param name="context">The context to register symbols with.</param>
		public virtual void RegisterDataOutputPins(ScriptCompilerContext context) { }

		/// <summary>
		/// Called after any calls to RegisterDataOutputPins().
		/// 
		/// This is where code generation should occur.
		/// </summary>
		/// <param name="context">The current context to emit code into.</param>
		public virtual void Compile(ScriptCompilerContext context) { }

		protected FractionPin AddPin(GraphPinDirection direction, string displayName, string identifier, FractionPinType pinType, Type dataType)
		{
			FractionPin pin = FractionPinFactory.CreatePin(pinType);
			// The pin is initialized before it is attached, so its direction, identifier, owner
			// and data type are already set when AddPin runs.
			pin.Init(direction, displayName, identifier, pinType, this, dataType);

			AddPin(pin);

			return pin;
		}

		protected FractionPin AddSignalPin(GraphPinDirection direction, string displayName, string identifier)
		{
			return AddPin(direction, displayName, identifier, FractionPinType.Signal, null);
		}

		protected FractionPin AddDataPin(GraphPinDirection direction, string displayName, string identifier, Type dataType)
		{
			return AddPin(direction, displayName, identifier, FractionPinType.Data, dataType);
		}

		protected FunctionPin AddFunctionPin(GraphPinDirection direction, string displayName, string identifier, MethodInfo function)
		{
			// The cast assumes the factory returns a FunctionPin for FractionPinType.Function. Any
			// other result throws here.
			FunctionPin pin = (FunctionPin) FractionPinFactory.CreatePin(FractionPinType.Function);
			pin.Init(direction, displayName, identifier, this, function);

			AddPin(pin);

			return pin;
		}

		protected FunctionPin AddFunctionPin(GraphPinDirection direction, string displayName, string identifier, EntryNode function)
		{
			FunctionPin pin = (FunctionPin) FractionPinFactory.CreatePin(FractionPinType.Function);
			pin.Init(direction, displayName, identifier, this, function);

			AddPin(pin);

			return pin;
		}

		/// <summary>
		/// Uses the exact identifiers that DefaultSignalInput and DefaultSignalOutput look up. The
		/// input is added before the output.
		/// </summary>
		protected void CreateDefaultSignalPins()
		{
			AddSignalPin(GraphPinDirection.Input, null, "DefaultSignalInput");
			AddSignalPin(GraphPinDirection.Output, null, "DefaultSignalOutput");
		}

		/// <summary>
		/// Creates the pins of a FractionNode.
		/// </summary>
		public abstract void InitializePins();
	}
}
