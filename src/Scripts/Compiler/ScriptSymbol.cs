/*
 * Names a value that generated code reads or writes, with its kind, data type and optional
 * constant value. A symbol built from a pin also records the pin and its owning node. Every
 * constructor ends in the four-argument one that takes an explicit value.
 */
using UnityEngine;
using Raltebex.Graph;

namespace Raltebex
{
	public class ScriptSymbol
	{
		public ScriptSymbol(string name, SymbolType type, System.Type dataType, FractionPin sourcePin)
			: this (name, type, dataType, sourcePin == null ? null : sourcePin.Value)
		{
			SourcePin = sourcePin;
			SourceNode = sourcePin == null ? null : (FractionNode)sourcePin.Owner;
		}

		/// <summary>
		/// The data type comes from value.GetType(), so value must not be null.
		/// </summary>
		public ScriptSymbol(string name, SymbolType type, object value)
			: this(name, type, value.GetType(), value)
		{

		}

		public ScriptSymbol(string name, SymbolType type, System.Type dataType)
			: this(name, type, dataType, null)
		{ }

		public ScriptSymbol(string name, SymbolType type, System.Type dataType, object value)
		{
			Name = name;
			Type = type;
			DataType = dataType;
			Value = value;
		}

		public string Name { get; set; }
		public SymbolType Type { get; private set; }
		public System.Type DataType { get; private set; }
		public object Value { get; private set; }
		public FractionPin SourcePin { get; private set; }
		public FractionNode SourceNode { get; private set; }
	}
}
