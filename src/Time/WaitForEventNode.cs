/*
 * Pauses the flow until an event fires: the input path attaches a delegate to the event, and the
 * output path removes it and jumps on. Its start pin is its own signal output, and AttachOnEnable
 * returns false.
 */
namespace Raltebex.Graph
{
    /// <summary>
    /// Represents a node that waits for an Event to be triggered until continuing.
    /// </summary>
    public class WaitForEventNode : EventNode
    {
        public override FractionPin StartPin
        {
            get { return DefaultSignalOutput; }
        }

        public override bool AttachOnEnable
        {
            get { return false; }
        }

        public override void InitializePins()
        {
            AddSignalPin(Happy.GraphEditor.GraphPinDirection.Input, null, "DefaultSignalInput");
            // The input pin is added before the base pins, which puts it first in the node's pin
            // order.
            base.InitializePins();
        }

        public override void Compile(ScriptCompilerContext context)
        {
            ScriptWriter input = context.GetScriptWriterForSignalPin(DefaultSignalInput);
            input.EmitAttachDelegate(Event, EventSourcePin, DelegateSymbol);

            ScriptWriter output = context.GetScriptWriterForSignalPin(DefaultSignalOutput);
            output.EmitRemoveDelegate(Event, EventSourcePin, DelegateSymbol);
            output.EmitUnconditionalJump(DefaultSignalOutput);
        }
    }
}
