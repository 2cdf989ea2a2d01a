using System.Collections.Generic;
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex.Graph
{
    /// <summary>
    /// A node that has one signal input, and executes one or more outputs sequentially,
    /// ensuring that the next output is enabled when the previous one has exhausted.
    /// </summary>
    public class SequenceNode : FractionNode
    {
        /// <summary>
        /// Number of output pins a new node starts with.
        /// </summary>
        private const int DefaultOutPins = 2;

        [SerializeField]
        private FractionPin SignalInputPin;

        [SerializeField]
        private List<FractionPin> SignalOutputPins;

        public override void InitializePins()
        {
            // Create input pins
            SignalInputPin = AddSignalPin(GraphPinDirection.Input, null, "DefaultSignalInput");

            // Initialize the OutputPins list and add some pins to it
            SignalOutputPins = new List<FractionPin>();
            for (int j = 0; j < DefaultOutPins; ++j)
            {
                AddSignalPin();
            }
        }

        public void AddSignalPin()
        {
            AddSignalPin(SignalOutputPins.Count);
        }

        /// <summary>
        /// Inserting shifts later outputs, so all names are renumbered. The index must lie within
        /// 0..Count or Insert throws.
        /// </summary>
        public void AddSignalPin(int index)
        {
            // Create output pins
            var outPin = AddSignalPin(GraphPinDirection.Output, null, null);
            SignalOutputPins.Insert(index, outPin);
            FixPinNames();
        }

        /// <summary>
        /// The remaining outputs are renumbered. For example, removing Output 1 of three leaves
        /// Output 1 and Output 2.
        /// </summary>
        public void RemoveSignalPin(FractionPin pin)
        {
            SignalOutputPins.Remove(pin);
            FixPinNames();
        }

        private void FixPinNames()
        {
            for (int i = 0; i < SignalOutputPins.Count; ++i)
            {
                var pin = SignalOutputPins[i];
                pin.DisplayName = GetPinName(i);
            }
        }

        private string GetPinName(int pinIndex)
        {
            // One-based, so index 0 shows as "Output 1".
            return "Output " + (pinIndex + 1);
        }

        public override void Compile(ScriptCompilerContext context)
        {
            ScriptWriter input = context.GetScriptWriterForSignalPin(SignalInputPin);

            // Find the first connected output
            int j;
            // j ends at Count when no output is connected, and then nothing is emitted.
            for (j = 0; j < SignalOutputPins.Count; j++)
            {
                var pin = SignalOutputPins[j];
                if (!pin.IsConnected)
                {
                    continue;
                }
                
                // We found applicable output
                break;
            }
            
            // Compile the subtree of all the remaining outputs
            if (j < SignalOutputPins.Count)
            {
                // Pushes the later connected outputs from last to first. For example, with outputs
                // 1–3 connected it pushes 3, then 2, then jumps to 1.
                for (int i = SignalOutputPins.Count - 1; i > j; i--)
                {
                    FractionPin pin = SignalOutputPins[i];
                    if (pin.IsConnected)
                    {
                        input.EmitPushSubtree(pin);
                    }
                }

                input.EmitUnconditionalJump(SignalOutputPins[j]);
            }
        }
    }
}
