/*
 * Compiles a detach step: code reached through the default signal input removes the delegate on
 * the delegate input from the event, then jumps to the default signal output.
 */
using System.Linq;
using UnityEngine.EventSystems;

namespace Raltebex.Graph
{
    /// <summary>
    /// Removes event handlers (i.e. '-=' operations).
    /// </summary>
    [FractionNodeType(HideInLibrary = true)]
    public class RemoveEventHandlerNode : EventModifyNode
    {
        public override string DisplayName
        {
            get { return "Detach from " + Event.Name; }
            // Assignments are ignored, so the shown name always follows the event's name.
            set { }
        }

        public override void Compile(ScriptCompilerContext context)
        {
            ScriptWriter writer = context.GetScriptWriterForSignalPin(DefaultSignalInput);
            writer.EmitRemoveDelegate(Event, EventSourcePin, context.GetSymbolForPin(DelegateInput));
            writer.EmitUnconditionalJump(DefaultSignalOutput);
        }
    }
}
