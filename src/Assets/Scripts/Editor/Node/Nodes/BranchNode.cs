/*
 * Compiles an if-style branch in which a bool Condition input chooses between the True and False
 * signal outputs. Code goes into the writer of the signal input, and only for outputs that are
 * wired, so a branch with neither output connected emits nothing.
 */
using Happy.GraphEditor;

using UnityEngine;

namespace Raltebex.Graph
{
	/// <summary>
	/// Represents a conditional branch statement.
	/// </summary>
	[FractionNodeType(Keywords = new string[] { "if" })]
	public class BranchNode : FractionNode
	{
		private const string ConditionPinIdentifier = "Condition";
		private const string TrueSignalOutPinIdentifier = "TrueSignal";
		private const string FalseSignalOutPinIdentifier = "FalseSignal";
		private const string ConditionPinLabel = "Condition";
		private const string TruePinLabel = "True";
		private const string FalsePinLabel = "False";

		[SerializeField] private FractionPin SignalInputPin;
		[SerializeField] private FractionPin ConditionInputPin;
		[SerializeField] private FractionPin TrueSignalOutPin;
		[SerializeField] private FractionPin FalseSignalOutPin;

		/// <summary>
		/// Initialize pins for a Branch Statement.
		/// </summary>
		public override void InitializePins()
		{
			SignalInputPin = AddSignalPin(GraphPinDirection.Input, null, "DefaultSignalInput");
			ConditionInputPin = AddDataPin(GraphPinDirection.Input, ConditionPinLabel, ConditionPinLabel, typeof(bool));
			TrueSignalOutPin = AddSignalPin(GraphPinDirection.Output, TruePinLabel, TrueSignalOutPinIdentifier);
			FalseSignalOutPin = AddSignalPin(GraphPinDirection.Output, FalsePinLabel, FalseSignalOutPinIdentifier);
		}

		public override void Compile(ScriptCompilerContext context)
		{
			ScriptWriter scriptWriter = context.GetScriptWriterForSignalPin(SignalInputPin);

			// With True wired, a conditional jump handles the true case, and if False is also
			// wired, an unconditional jump placed after it catches every remaining (false) case.
			if(TrueSignalOutPin.IsConnected)
			{
				scriptWriter.EmitJumpIfTrue(TrueSignalOutPin, ConditionInputPin);

				if(FalseSignalOutPin.IsConnected)
				{
					scriptWriter.EmitUnconditionalJump(FalseSignalOutPin);
				}
			}
			else if(FalseSignalOutPin.IsConnected)
			{
				// Only False is wired, so a single inverted conditional jump covers it and no
				// second jump is needed.
				scriptWriter.EmitJumpIfFalse(FalseSignalOutPin, ConditionInputPin);
			}
		}
	}
}
