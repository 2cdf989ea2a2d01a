using System;
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex.Graph
{
    /// <summary>
    /// Signal and data pins share the FractionPin class. Their type is set only by a later Init
    /// call, which the caller must make. Function pins need a FunctionPin and its own Init
    /// overloads.
    /// </summary>
    public static class FractionPinFactory
    {
        /// <summary>
        /// Creates a new <see cref="FractionPin"/> object of the specified type.
        /// </summary>
        /// <param name="type">The <see cref="FractionPinType">type of pin</see> to create.</param>
        /// <returns>An instance of <see cref="FractionPin"/> whose type is the specified value.</returns>
        public static FractionPin CreatePin(FractionPinType type)
        {
            FractionPin pin = null;

            switch (type)
            {
                case FractionPinType.Signal:
                    pin = ScriptableObject.CreateInstance<FractionPin>();
                    break;

                case FractionPinType.Data:
                    pin = ScriptableObject.CreateInstance<FractionPin>();
                    break;

                case FractionPinType.Function:
                    pin = ScriptableObject.CreateInstance<FunctionPin>();
                    break;

                default:
                    throw new InvalidOperationException("Unknown pin type");
            }

            // Pins stay out of the hierarchy view.
            pin.hideFlags = HideFlags.HideInHierarchy;

            return pin;
        }
    }
}
