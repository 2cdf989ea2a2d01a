/*
 * Script variable that reads and writes a public field of the same name on a runtime component
 * through reflection. Init must run first to bind the component and the field, since neither is
 * serialized.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Raltebex
{
	[Serializable]
	public class CILVariable : ScriptVariable
	{
		private FieldInfo Field;
		private CILRuntimeBase RuntimeInstance;

		public CILVariable(string name, Type type)
			: base(name , type)
		{

		}

		public void Init(CILRuntimeBase instance)
		{
			RuntimeInstance = instance;

			Field = instance.GetType().GetField(Name);
		}

		public override object GetValue()
		{
			return Field.GetValue(RuntimeInstance);
		}

		public override void SetValue(object val)
		{
			Field.SetValue(RuntimeInstance, val);
		}
	}
}
