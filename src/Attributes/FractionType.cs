using System;

/// <summary>
/// Defines the category and/or display name of a <see cref="global::System.Type"/> in the FractionScript editor.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
public class FractionTypeAttribute : FractionNodeAttributeBase
{
	/// <summary>
	/// Parameterless, so all settings come from named arguments such as Category.
	/// </summary>
	public FractionTypeAttribute() {}
}
