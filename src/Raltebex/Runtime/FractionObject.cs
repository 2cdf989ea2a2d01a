/*
 * Links a game object to a compiled script class: on Awake it adds a component of the class's
 * runtime type and points that component back at itself, then calls into it by function name.
 * During play, enabling calls "$Init" and disabling calls "$Destroy". A name that is not found is
 * reported through Feedback and the call returns without running anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Happy;
using Feedback_ = Happy.Feedback_;
using UnityEngine;

namespace Raltebex
{
    [ExecuteInEditMode]
    public class FractionObject : MonoBehaviour
    {
        public const string InitFunctionName = "$Init";
        public const string DestroyFunctionName = "$Destroy";

        [SerializeField]
        private RuntimeBase RuntimeInstance;

        [SerializeField]
        private CompiledScriptClass _compiledClass;

        [SerializeField]
        private string ClassGUID;

        public IEnumerable<ScriptVariable> Variables
        {
            get { return _compiledClass ? _compiledClass.Variables : null; }
        }

        public IEnumerable<ScriptFunction> Functions
        {
            get { return _compiledClass ? _compiledClass.Functions : null; }
        }

        public ScriptVariable GetVariable(string name)
        {
            // Returns null until CreateRuntimeInstance has produced an instance, even when the
            // compiled class defines the name.
            if (RuntimeInstance == null)
                return null;

            return _compiledClass.GetVariable(name);
        }

        public ScriptFunction GetFunction(string name)
        {
            if (RuntimeInstance == null)
                return null;

            return _compiledClass.GetFunction(name);
        }

        public void CallFunction(string name)
        {
            CallFunction(name, null);
        }

        public void CallFunction(string name, object[] arguments)
        {
            var function = GetFunction(name);
            if (function == null)
            {
                Feedback_.Feedback.Error("Fraction", "Cannot find function with name '{0}' in FractionScript '{1}'", name, gameObject.name);
                return;
            }

            function.Call(RuntimeInstance, arguments);
        }

        private void Awake()
        {
            CreateRuntimeInstance();
        }

        private void CreateRuntimeInstance()
        {
            if (!_compiledClass || !gameObject)
                return;

            Type runtimeType = _compiledClass.RuntimeType;
            // An existing instance of a type other than the one the class now needs is removed
            // first. Destroy is used in play mode and DestroyImmediate in edit mode, because Unity
            // does not allow Destroy outside play mode.
            if (RuntimeInstance && RuntimeInstance.GetType() != runtimeType)
            {
                if (Application.isPlaying) Destroy(RuntimeInstance); else DestroyImmediate(RuntimeInstance);
                RuntimeInstance = null;
            }

            if (RuntimeInstance == null && runtimeType != null)
            {
                RuntimeInstance = (RuntimeBase)gameObject.AddComponent(runtimeType);
                // This back-reference lets the runtime component reach this object.
                RuntimeInstance.ScriptBehaviour = this;
            }
        }

        private void OnEnable()
        {
            // ExecuteInEditMode makes this run in the editor too, where no script function is
            // called.
            if (Application.isPlaying)
            {
                if (RuntimeInstance == null)
                {
                    Feedback_.Feedback.Error("Fraction", "FractionObject '{0}' is not initialized. Execution will fail!", name);
                    return;
                }

                CallFunction(InitFunctionName, null);
            }
        }

        private void OnDisable()
        {
            if (Application.isPlaying)
            {
                CallFunction(DestroyFunctionName, null);
            }
        }
    }
}
