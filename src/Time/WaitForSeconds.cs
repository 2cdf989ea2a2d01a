/*
 * Delays the flow: code reached through the default signal input waits for the time given on the
 * float "Seconds" input, then jumps to the default signal output.
 */
using UnityEngine;

namespace Raltebex.Graph
{
    /// <summary>
    /// Represents a node that delays execution until the specified time has passed.
    /// </summary>
    [FractionNodeType]
    public class WaitForSecondsNode : FractionNode
    {
        #region Variables

        [SerializeField]
        private FractionPin SecondsInput;

        #endregion

        public override void InitializePins()
        {
            CreateDefaultSignalPins();
            // The pin is kept in a serialized field so that Compile can pass it to the wait
            // instruction.
            SecondsInput = AddDataPin(Happy.GraphEditor.GraphPinDirection.Input, "Seconds", null, typeof(float));
        }

        public override void Compile(ScriptCompilerContext context)
        {
            ScriptWriter writer = context.GetScriptWriterForSignalPin(DefaultSignalInput);
            writer.EmitWaitForSeconds(SecondsInput);
            writer.EmitUnconditionalJump(DefaultSignalOutput);
        }
    }
}
