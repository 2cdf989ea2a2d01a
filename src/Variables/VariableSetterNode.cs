/*
 * Assigns a variable: SetupNode records the VariableInfo, InitializePins adds the signal pins and
 * a "Value" input of the variable's type, and Compile assigns that input to the variable's symbol,
 * then jumps to the default signal output.
 */
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex.Graph
{
	[FractionNodeType(HideInLibrary = true)]
	public class VariableSetterNode : FractionNode
	{
		[SerializeField]
		private VariableInfo _variable;

		public VariableInfo Variable { get { return _variable; } }

		public override void SetupNode(NodeInfo data)
		{
			base.SetupNode(data);

			var vdata = data as VariableNodeInfo;

			if (vdata != null)
			{
				_variable = vdata.Variable;
			}
		}

		public override void InitializePins()
		{
			CreateDefaultSignalPins();

			AddDataPin(GraphPinDirection.Input, "Value", "DataInput", Variable.DataType);
		}

		public override void Compile(ScriptCompilerContext context)
		{
			ScriptWriter writer = context.GetScriptWriterForSignalPin(DefaultSignalInput);
			ScriptSymbol variableSymbol = context.GetSymbolForVariable(Variable);
			// The "DataInput" identifier must match the one given in InitializePins.
			FractionPin inPin = GetFirstPinWithIdentifier<FractionPin>("DataInput");
			writer.EmitAssign(inPin, variableSymbol);
			writer.EmitUnconditionalJump(DefaultSignalOutput);
		}
	}
}
