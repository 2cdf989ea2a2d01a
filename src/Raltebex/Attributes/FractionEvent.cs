using System;

/// <summary>
/// Allows customization of a <see cref="global::System.Reflection.EventInfo"/> in the FractionScript editor.
/// </summary>
[AttributeUsage(AttributeTargets.Event, Inherited = false, AllowMultiple = false)]
public class FractionEventAttribute : FractionNodeAttributeBase
{
	/// <summary>
	/// Parameterless, so all settings come from named arguments.
	/// </summary>
	public FractionEventAttribute() {}
}
