/*
 * Compiles an event attach: on the default signal input it emits attaching the Delegate pin's
 * symbol to the event on the Target pin, then jumps to the default output.
 */
using Happy.GraphEditor;

namespace Raltebex.Graph
{
	[FractionNodeType(HideInLibrary = true)]
	public class AddEventHandlerNode : EventModifyNode
	{
		public override string DisplayName
		{
			get
			{
				return "Attach to " + Event.Name;
			}
			set
			{

			}
		}

		public override void Compile(ScriptCompilerContext context)
		{
			var writer = context.GetScriptWriterForSignalPin(DefaultSignalInput);

			writer.EmitAttachDelegate(Event, EventSourcePin, context.GetSymbolForPin(DelegateInput));
			writer.EmitUnconditionalJump(DefaultSignalOutput);
		}
	}
}
