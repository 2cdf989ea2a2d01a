/*
 * Exposes a variable's value as a data output: SetupNode records the VariableInfo, InitializePins
 * names the output pin after that variable, and compiling registers the pin with the variable's
 * symbol instead of emitting code.
 */
using UnityEngine;

namespace Raltebex.Graph
{
	[FractionNodeType(HideInLibrary = true)]
	public class VariableGetterNode : FractionNode
	{
		[SerializeField]
		private VariableInfo _variable;

		public VariableInfo Variable { get { return _variable; } }

		public override bool IsGetter { get { return true; } }

		public override void SetupNode(NodeInfo data)
		{
			base.SetupNode(data);

			// InitializePins reads Variable, so SetupNode must supply a VariableNodeInfo first.
			var vdata = data as VariableNodeInfo;

			if (vdata != null)
			{
				_variable = vdata.Variable;
			}
		}

		public override void InitializePins()
		{
			AddDataPin(Happy.GraphEditor.GraphPinDirection.Output, Variable.Name, "DataOutput", Variable.DataType);
		}
		
		public override void RegisterDataOutputPins(ScriptCompilerContext context)
		{
			ScriptSymbol symbol = context.GetSymbolForVariable(Variable);
			FractionPin outPin = GetFirstPinWithIdentifier<FractionPin>("DataOutput");
			context.RegisterDataOutputPin(outPin, symbol);
		}
	}
}
