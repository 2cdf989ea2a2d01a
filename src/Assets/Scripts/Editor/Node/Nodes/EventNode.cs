using System;
using System.Reflection;
using Happy;
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex.Graph
{
	/// <summary>
	/// Node that represents an event handler function.
	/// 
	/// Generates a delegate that is passed to an AddEventHandler node.
	/// </summary>
	[FractionNodeType(HideInLibrary = true)]
	public class EventNode : EntryNode
	{
		[SerializeField] private Happy.EventReference _eventRef;

		[SerializeField] private FractionPin _eventSourcePin;

		[SerializeField] private FunctionPin _delegateOutput;

		/// <summary>
		/// Newly created nodes default to true.
		/// </summary>
		[SerializeField] private bool _attachOnEnable = true;

		/// <summary>
		/// Not serialized. It is empty until BeforeCompile runs, and it is reassigned on every
		/// compile.
		/// </summary>
		private string _functionName;

		public EventNode()
		{
		}

		/// <summary>
		/// Gets the EventInfo associated with this node.
		/// </summary>
		public EventInfo Event
		{
			get { return _eventRef.Event; }
		}

		public FractionPin EventSourcePin
		{
			get { return _eventSourcePin; }
			private set { _eventSourcePin = value; }
		}

		/// <summary>
		/// An output pin that contains the delegate to pass to an AddEventHandler node.
		/// </summary>
		public FunctionPin DelegateOutputPin
		{
			get { return _delegateOutput; }
		}

		/// <summary>
		/// Whether or not to automatically attach the function on enable.
		/// </summary>
		public virtual bool AttachOnEnable
		{
			get { return _attachOnEnable; }
			set { _attachOnEnable = value; }
		}

		/// <summary>
		/// The unique name of the generated handler function.
		/// </summary>
		public override string FunctionName
		{
			get { return _functionName; }
		}

		/// <summary>
		/// The first pin connected to the default signal output.
		/// </summary>
		public override FractionPin StartPin
		{
			get { return (FractionPin) DefaultSignalOutput.FirstConnectedPin; }
		}

		/// <summary>
		/// The symbol holding the generated delegate.
		/// </summary>
		public ScriptSymbol DelegateSymbol { get; private set; }

		/// <summary>
		/// Provides event signature generation.
		/// </summary>
		/// <param name="data">Node info.</param>
		public override void SetupNode(NodeInfo data)
		{
			base.SetupNode(data);
			// This is a direct cast, so data must be a FractionEventInfo or an
			// InvalidCastException is thrown.
			var info = (FractionEventInfo) data;
			_eventRef = info.Event;
		}

		/// <summary>
		/// Provides a name to be used for the FunctionPool ID.
		/// 
		/// Symbols are created here, as well, since BeforeCompile will be called
		/// following any (if any) subsequent nodes with this node as its function.
		/// </summary>
		/// <param name="context">Compiler context to register the function with.</param>
		public override void BeforeCompile(ScriptCompilerContext context)
		{
			FractionPin[] dataOutputs = DataOutputs;

			// The array is kept across compiles and rebuilt only when the number of data outputs
			// changes.
			if(_output == null || _output.Length != dataOutputs.Length)
			{
				_output = new ScriptSymbol[dataOutputs.Length];
			}

			for(int i = 0; i < dataOutputs.Length; ++i)
			{
				FractionPin outputPin = dataOutputs[i];

				// Only empty slots get a new symbol. An existing symbol is kept as it is, even if
				// its pin's name or type has changed.
				if(_output[i] == null)
				{
					_output[i] = new ScriptSymbol(outputPin.DisplayName, SymbolType.FractionInput, outputPin.DataType, outputPin);
				}
			}

			// For example, UnityEngine.Application.logMessageReceived gives
			// "UnityEngine_Application_logMessageReceived". The name returned by
			// GetUniqueFunctionName is the one that is stored.
			string functionName = Event.DeclaringType.FullName.Replace('.', '_') + "_" + Event.Name;
			_functionName = context.GetUniqueFunctionName(functionName);

			// The event's parameters become the function's inputs. No output symbols are
			// registered, whatever the delegate's return type.
			ScriptSymbol[] input = Output;
			ScriptSymbol[] output = new ScriptSymbol[] { };
			ScriptFunctionContext funcContext = new ScriptFunctionContext(FunctionName, input, output, Event, context);

			// FunctionName must already hold the new name, since funcContext read it when it was
			// built.
			context.RegisterFunction(funcContext);
		}

		public override void InitializePins()
		{
			// There is no signal input. The identifier must match what StartPin looks up.
			AddSignalPin(GraphPinDirection.Output, null, "DefaultSignalOutput");

			if (!Event.GetAddMethod().IsStatic)
			{
				EventSourcePin = AddDataPin(GraphPinDirection.Input, "Target", "TargetInput", Event.DeclaringType);
			}

			// Uses the EntryNode overload, so the pin refers to this node's generated function.
			_delegateOutput = AddFunctionPin(GraphPinDirection.Output, null, "DelegateOutput", this);

			MethodInfo handlerMethod = GetFunctionSignature();
			ParameterInfo[] parameters = handlerMethod.GetParameters();

			// This is really gross, but basically it establishes the pins
			// for the event delegate based on the event signature.
			foreach(var param in parameters)
			{
				// All parameter pins share the "DataOutput" identifier. Their order follows
				// Invoke's parameters, and BeforeCompile and RegisterDataOutputPins pair them with
				// _output by index.
				AddDataPin(GraphPinDirection.Output, param.Name, "DataOutput", param.ParameterType);
			}
		}

		public override void RegisterDataOutputPins(ScriptCompilerContext context)
		{
			FractionPin[] dataOutputs = DataOutputs;

			for (int i = 0; i < dataOutputs.Length; ++i)
			{
				FractionPin outputPin = dataOutputs[i];
				// BeforeCompile must run first, so that _output exists and matches DataOutputs in
				// length and order.
				context.RegisterDataOutputPin(outputPin, _output[i]);
			}

			// Refers to the handler by FunctionName, so this must come after BeforeCompile has
			// chosen that name.
			DelegateSymbol = new ScriptSymbol(null, SymbolType.Function, typeof(Delegate), FunctionName);
			context.RegisterDataOutputPin(DelegateOutputPin, DelegateSymbol);
		}

		public override MethodInfo GetFunctionSignature()
		{
			// Every delegate type declares Invoke, whose parameters are the event's handler
			// parameters.
			return Event.EventHandlerType.GetMethod("Invoke");
		}
	}
}
