/*
 * A function pin carries a Delegate-typed value and takes its signature from one of two sources: a
 * reflected method given to one Init overload, or an entry node given to the other.
 * GetFunctionSignature prefers the method reference when it is set and valid, and otherwise asks
 * the entry node. CheckFunctionCompatibility compares that signature with another method and stops
 * at the first mismatch, with a message.
 */
using System;
using System.Linq;
using System.Reflection;
using Happy;
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex.Graph
{
    public class FunctionPin : FractionPin
    {
        [SerializeField]
        private MethodReference MethodRef;

        [SerializeField]
        private EntryNode FunctionEntry;

        public void Init(GraphPinDirection direction, string displayName, string identifier, GraphNode owner, EntryNode function)
        {
            base.Init(direction, displayName, identifier, FractionPinType.Function, owner, typeof(Delegate));
            FunctionEntry = function;
        }

        public void Init(GraphPinDirection direction, string displayName, string identifier, GraphNode owner, MethodInfo function)
        {
            base.Init(direction, displayName, identifier, FractionPinType.Function, owner, typeof(Delegate));
            MethodRef = (MethodReference) function;
        }

        /// <summary>
        /// Throws so that callers must pick one of the overloads above, which still reach the
        /// FractionPin setup through base.
        /// </summary>
        public override void Init(GraphPinDirection direction, string displayName, string identifier, FractionPinType pinType, GraphNode owner, Type dataType)
        {
            throw new NotSupportedException("Use the proper overload for a FunctionPin instead");
        }

        public MethodInfo GetFunctionSignature()
        {
            if (MethodRef != null && MethodRef.IsValid)
            {
                return MethodRef.Method;
            }

            return FunctionEntry.GetFunctionSignature();
        }

        public bool CheckFunctionCompatibility(MethodInfo other, out string message)
        {
            Type ret = null;
            Type[] args = null;
            var sig = GetFunctionSignature();

            ret = sig.ReturnType;
            args = sig.GetParameters().Select(x => x.ParameterType).ToArray();

            // Checks run in this order: return type, argument count, then each argument. For
            // example, a signature returning int passes against another method returning object,
            // because object accepts int; the reverse fails.
            if (!other.ReturnType.IsAssignableFrom(ret))
            {
                message = string.Format("Incompatible return types: {0} and {1}", ret, other.ReturnType);
                return false;
            }

            var parms = other.GetParameters();
            if (args.Length != parms.Length)
            {
                message = "Function argument count is incompatible";
                return false;
            }

            for (int i = 0; i < parms.Length; ++i)
            {
                var inType = parms[i].ParameterType;
                var compType = args[i];

                // Arguments are checked the other way: the parameter type here must accept the
                // other method's, so a string there matches an object here.
                if (!compType.IsAssignableFrom(inType))
                {
                    message = string.Format("Incompatible argument types: {0} and {1}", compType, inType);
                    return false;
                }
            }

            message = string.Empty;
            return true;
        }
    }
}
