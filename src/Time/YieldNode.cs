/*
 * A graph node that compiles into a yield on a UnityEngine.YieldInstruction input, then passes
 * control to its default signal output.
 */
using UnityEngine;

namespace Raltebex.Graph
{
    /// <summary>
    /// Represents a node that yields.
    /// </summary>
    public class YieldNode : FractionNode
    {
        #region Variables

        [SerializeField]
        private FractionPin YieldInstructionPin;

        #endregion

        public override void InitializePins()
        {
            CreateDefaultSignalPins();
            // The pin is kept in a field so that Compile can emit a yield on it.
            YieldInstructionPin = AddDataPin(Happy.GraphEditor.GraphPinDirection.Input, "YieldInstruction", null, typeof(UnityEngine.YieldInstruction));
        }

        public override void Compile(ScriptCompilerContext context)
        {
            ScriptWriter writer = context.GetScriptWriterForSignalPin(DefaultSignalInput);
            // The yield is emitted before the jump, so the default output follows it.
            writer.EmitYield(YieldInstructionPin);
            writer.EmitUnconditionalJump(DefaultSignalOutput);
        }
    }
}
