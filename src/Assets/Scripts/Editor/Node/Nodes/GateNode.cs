/*
 * Compiles a gate that passes the default signal on only while a bool field named GateIsOpen is
 * true. The field's symbol is tied to the Start Open input. The Open, Close and Toggle signal
 * inputs each get their own writer, and they store true, store false, or flip the field.
 */
using Happy.GraphEditor;

using UnityEngine;

namespace Raltebex.Graph
{
	public class GateNode : FractionNode
	{
		[SerializeField] private FractionPin OpenSignal;
		[SerializeField] private FractionPin CloseSignal;
		[SerializeField] private FractionPin ToggleSignal;
		[SerializeField] private FractionPin StartOpenInput;

		public override void InitializePins()
		{
			CreateDefaultSignalPins();
			OpenSignal = AddSignalPin(GraphPinDirection.Input, "Open", null);
			CloseSignal = AddSignalPin(GraphPinDirection.Input, "Close", null);
			ToggleSignal = AddSignalPin(GraphPinDirection.Input, "Toggle", null);
			StartOpenInput = AddDataPin(GraphPinDirection.Input, "Start Open", null, typeof(bool));
		}

		public override void Compile(ScriptCompilerContext context)
		{
			ScriptSymbol openSymbol = new ScriptSymbol("GateIsOpen", SymbolType.Field, typeof(bool), StartOpenInput);

			ScriptSymbol trueSymbol = new ScriptSymbol(null, SymbolType.Literal, true);
			ScriptSymbol falseSymbol = new ScriptSymbol(null, SymbolType.Literal, false);

			ScriptWriter defaultWriter = context.GetScriptWriterForSignalPin(DefaultSignalInput);

			// The default input continues to the default output only while the field holds true.
			defaultWriter.EmitJumpIfTrue(DefaultSignalOutput, openSymbol);

			ScriptWriter openWriter = context.GetScriptWriterForSignalPin(OpenSignal);
			ScriptExpression openExpression = openWriter.EmitAssign(trueSymbol, openSymbol);

			ScriptWriter closeWriter = context.GetScriptWriterForSignalPin(CloseSignal);
			ScriptExpression closeExpression = closeWriter.EmitAssign(falseSymbol, openSymbol);

			ScriptWriter toggleWriter = context.GetScriptWriterForSignalPin(ToggleSignal);
			// Toggle reuses the Open and Close code: when the gate is open it jumps to the
			// assignment that stores false, and otherwise it jumps to the one that stores true.
			toggleWriter.EmitJumpIfTrue(closeExpression, openSymbol);
			toggleWriter.EmitUnconditionalJump(openExpression);
		}
	}
}
