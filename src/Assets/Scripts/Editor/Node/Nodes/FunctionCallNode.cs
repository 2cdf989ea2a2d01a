/*
 * Turns a reflected method into a node and compiles it as a call. SetupNode must run before
 * InitializePins, because the pins are built from the stored method. Getter nodes have no signal
 * pins and take the getter writer. Other nodes compile only when their signal input is connected.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;

using Happy.GraphEditor;

namespace Raltebex.Graph
{
	/// <summary>
	/// Function call that represents primarily .NET functions with some basic
	/// support for user functions as well.
	/// </summary>
	[FractionNodeType(HideInLibrary = true)]
	public class FunctionCallNode : FractionNode
	{
		/// <summary>
		/// Compile finds the return pin by this identifier; void methods and coroutines never get a
		/// pin with it.
		/// </summary>
		public const string	ReturnValuePinIdentifier = "ReturnValue";

		[SerializeField] protected Happy.MethodReference	_methodRef;
		[SerializeField] protected bool	_isGetter;
		[SerializeField] protected FractionPin	TargetObjectPin;

		public FunctionCallNode()
		{
		}

		/// <summary>
		/// Accessor for the .NET method info.
		/// </summary>
		public MethodInfo Method
		{
			get { return _methodRef.Method; }
		}

		/// <summary>
		/// Whether or not the output of this node can be directly computed.
		/// </summary>
		public override bool IsGetter
		{
			get { return _isGetter; }
		}

		public bool IsCoroutine
		{
			// A non-getter returning IEnumerator counts as a coroutine; getter nodes never do,
			// whatever they return.
			get { return !IsGetter && Method.ReturnType == typeof(System.Collections.IEnumerator); }
		}

		/// <summary>
		/// Set the node information
		/// </summary>
		/// <param name="data"></param>
		public override void SetupNode(NodeInfo data)
		{
			base.SetupNode(data);
			var info = (FractionFunctionInfo)data;

			_methodRef = info.Method;
			_isGetter = info.IsGetter;
		}

		public override void InitializePins()
		{
			// Getter nodes get no signal pins, which is why Compile takes a separate writer for
			// them.
			if (!IsGetter)
			{
				CreateDefaultSignalPins();
			}

			MethodInfo method = Method;
			Type returnType = method.ReturnType;

			// A coroutine's IEnumerator gets no pin; Compile yields on it instead.
			if (returnType != typeof(void) && !IsCoroutine)
			{
				AddDataPin(GraphPinDirection.Output, "Return Value", ReturnValuePinIdentifier, returnType);
			}

			ParameterInfo[] parameters = method.GetParameters();

			foreach (ParameterInfo param in parameters)
			{
				string name = param.Name;
				Type type = param.ParameterType;

				// Only out parameters become outputs; ref parameters, whose IsOut is false, stay
				// inputs. Compile uses the DataInput and DataOutput identifiers to pair pins with
				// parameters.
				if (param.IsOut)
				{
					AddDataPin(GraphPinDirection.Output, name, "DataOutput", type);
				}
				else
				{
					AddDataPin(GraphPinDirection.Input, name, "DataInput", type);
				}
			}

			if (!method.IsStatic)
			{
				TargetObjectPin = AddDataPin(GraphPinDirection.Input, "Target", "TargetInput", method.DeclaringType);
			}
		}

		public override void RegisterDataOutputPins(ScriptCompilerContext context)
		{
			FractionPin[] outputPins = DataOutputs;

			foreach (FractionPin pin in outputPins)
			{
				var symbol = new ScriptSymbol(pin.DisplayName, SymbolType.Local, pin.DataType, pin);
				context.RegisterDataOutputPin((FractionPin) pin, symbol);
			}
		}

		public override void Compile(ScriptCompilerContext context)
		{
			ScriptWriter scriptWriter = null;

			if (!IsGetter)
			{
				FractionPin signalIn = DefaultSignalInput;

				if (!signalIn.IsConnected)
				{
					// node won't get executed; omit
					return;
				}

				scriptWriter = context.GetScriptWriterForSignalPin(signalIn);
			}
			else
			{
				scriptWriter = context.GetScriptWriterForGetterNode(this);
			}

			IEnumerable<FractionPin> dataInputs = this.GetPinsByIdentifier<FractionPin>("DataInput");
			List<ScriptSymbol> arguments = new List<ScriptSymbol>();

			// TargetObjectPin is assigned only for instance methods, and its symbol goes first,
			// before all parameters.
			if (TargetObjectPin)
			{
				arguments.Add(context.GetSymbolForPin(TargetObjectPin));
			}

			IEnumerator<FractionPin> inputIter = dataInputs.GetEnumerator();
			IEnumerator<FractionPin> outputIter = this.GetPinsByIdentifier<FractionPin>("DataOutput").GetEnumerator();

			// Each parameter advances either the input or the output enumerator, pairing pins by
			// position. For example, (int a, out float b, string c) yields input 1, output 1,
			// input 2.
			foreach (ParameterInfo param in Method.GetParameters())
			{
				IEnumerator<FractionPin> pins = param.IsOut ? outputIter : inputIter;
				pins.MoveNext();
				arguments.Add(context.GetSymbolForPin(pins.Current));
			}

			if (!IsCoroutine)
			{
				FractionPin returnPin = this.GetFirstPinWithIdentifier<FractionPin>(ReturnValuePinIdentifier);

				scriptWriter.EmitCall(Method, arguments, returnPin);
			}
			else
			{
				// The coroutine handle lives in a new unnamed local and is yielded right after the
				// start.
				ScriptSymbol coroutineSymbol = new ScriptSymbol(null, SymbolType.Local, typeof(YieldInstruction));
				scriptWriter.EmitStartCoroutine(Method, arguments, coroutineSymbol);
				scriptWriter.EmitYield(coroutineSymbol);
			}

			if (!IsGetter)
			{
				FractionPin signal = DefaultSignalOutput;

				if (signal.IsConnected)
				{
					scriptWriter.EmitUnconditionalJump(signal);
				}
			}
		}
	}
}
