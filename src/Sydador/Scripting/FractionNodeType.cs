/*
 * Marks node classes; subclasses inherit it, and only one is allowed per class.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class FractionNodeTypeAttribute : FractionNodeAttributeBase
{
	public FractionNodeTypeAttribute() { }
}
