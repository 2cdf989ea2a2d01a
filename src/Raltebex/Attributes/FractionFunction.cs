using System;

/// <summary>
/// Allows customization of a <see cref="global::System.Reflection.MethodInfo"/> in the FractionScript editor.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
public class FractionFunctionAttribute : FractionNodeAttributeBase
{
    /// <summary>
    /// Set through a named argument and false when omitted.
    /// </summary>
    public bool IsGetter;
}
