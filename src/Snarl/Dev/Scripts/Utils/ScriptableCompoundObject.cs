/*
 * Builds a tree of ScriptableObjects in which a compound node keeps a serialized list of children
 * and a back-reference to its parent. Parent, AddChild and RemoveChild update both sides together,
 * so moving a compound child detaches it from its previous parent. DoForEachChild visits the
 * descendants of a node before the node itself. SetHideFlagsRecursive and
 * DestroyImmediateWithChildren are built on that walk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Happy.Utils
{
	public class ScriptableCompoundObject : ScriptableObject
	{
		public ScriptableCompoundObject() {}

		[SerializeField]
		private ScriptableCompoundObject _parent;

		[SerializeField]
		private List<ScriptableObject> _children = new List<ScriptableObject>();

		public IEnumerable<ScriptableObject> Children => _children;

        public ScriptableCompoundObject Parent
        {
            get => _parent;
            set
            {
                if (value != _parent)
                {
                    // Unity's bool conversion treats destroyed objects as null. Attaching goes
                    // through AddChild, which also unlinks the old parent and sets _parent;
                    // detaching goes through RemoveChild.
                    if (value)
                    {
                        value.AddChild(this);
                    }
                    else if (_parent)
                    {
                        _parent.RemoveChild(this);
                    }
                    _parent = value;
                }
            }
        }

		public void AddChild(ScriptableObject child)
		{
			// Adding an existing child does nothing, so parent links are not touched twice.
			if (_children.Contains(child)) {
				return;
			}
			
			_children.Add(child);
            // The object test skips destroyed children. A compound child is first removed from its
            // previous parent's list, which also nulls its _parent, before being pointed at this
            // node.
            if (child is ScriptableCompoundObject childAsScriptableCompoundObject && childAsScriptableCompoundObject)
            {
                if (childAsScriptableCompoundObject._parent)
                {
                    childAsScriptableCompoundObject._parent.RemoveChild(child);
                }

                childAsScriptableCompoundObject._parent = this;
            }
        }

        public void RemoveChild(ScriptableObject child)
		{
			_children.Remove(child);
            if (child is ScriptableCompoundObject childAsScriptableCompoundObject && childAsScriptableCompoundObject) {
                childAsScriptableCompoundObject._parent = null;
            }

		}	

		public ScriptableObject GetChild(int i)
		{
			return _children[i];
		}

		public void SetHideFlagsRecursive(HideFlags flags)
		{
			hideFlags = flags;
			DoForEachChild(child => {
				child.hideFlags = flags;
			});
		}		

		public void DoForEachChild(Action<ScriptableObject> action)
		{
			foreach (var child in Children) {
				// Recursion comes before the action, so a node's whole subtree is handled before
				// the node itself.
				if (child is ScriptableCompoundObject childAsScriptableCompoundObject && childAsScriptableCompoundObject) {
					childAsScriptableCompoundObject.DoForEachChild(action);
				}
				action(child);
			}
		}

		public static void DestroyImmediateWithChildren(ScriptableCompoundObject obj, bool allowDestroyAssets = false)
		{
			// The post-order walk destroys each child only after its own children, and obj goes
			// last, so no list is read from an object that has already been destroyed.
			obj.DoForEachChild(child => {
				DestroyImmediate(child, allowDestroyAssets);
			});
			DestroyImmediate(obj, allowDestroyAssets);
		}
	}
}
