/*
 * MacroNodeInfo lists a macro graph as a library entry under "Macros". MacroNode keeps the macro
 * from that entry when SetupNode runs, and it creates no pins and emits no code or data outputs.
 */
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex.Graph
{
    public class MacroNodeInfo : NodeInfo
    {
        public MacroNodeInfo(MacroGraph macro)
            : base(typeof(MacroNode), macro.Name, null, null, "Macros", false)
        {
            Macro = macro;
        }

        public MacroGraph Macro { get; private set; }
    }
    
    [FractionNodeType(HideInLibrary = true)]
    public class MacroNode : FractionNode
    {
        [SerializeField]
        private MacroGraph _macro;

        public MacroGraph Macro { get { return _macro; } private set { _macro = value; } }

        public override void SetupNode(NodeInfo data)
        {
            base.SetupNode(data);

            // Needs a MacroNodeInfo; any other NodeInfo makes this cast throw.
            var mdata = (MacroNodeInfo)data;
            Macro = mdata.Macro;
        }

        public override void InitializePins()
        {
        }

        public override void RegisterDataOutputPins(ScriptCompilerContext context)
        {
        }

        public override void Compile(ScriptCompilerContext context)
        {
        }
    }
}
