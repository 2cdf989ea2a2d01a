using System;

/// <summary>
/// Allows customization of a <see cref="global::System.Reflection.PropertyInfo"/> in the FractionScript editor.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class FractionPropertyAttribute : FractionNodeAttributeBase
{
    // For the actual accessor properties below.
    public bool? _allowGet;
    public bool? _allowSet;

	public FractionPropertyAttribute() {}

	/// <summary>
	/// Gets or sets a <see cref="Boolean"/> value specifying whether this property can read (get) or not.
	/// </summary>
	public bool AllowGet
	{
		get { return _allowGet ?? false; }
		set { _allowGet = value; }
	}

    /// <summary>
    /// Lets callers tell an unset flag (null) from an explicit false. AllowGet reports both as
    /// false.
    /// </summary>
    public bool? AllowGetNullable
    {
        get { return _allowGet; }
    }

	/// <summary>
	/// Gets or sets a <see cref="Boolean"/> value specifying whether this property can set (write) or not.
	/// </summary>
	public bool AllowSet
	{
		get { return _allowSet ?? false; }
		set { _allowSet = value; }
	}

    /// <summary>
    /// Same as AllowGetNullable, for the set accessor.
    /// </summary>
    public bool? AllowSetNullable
    {
        get { return _allowSet; }
    }
}
