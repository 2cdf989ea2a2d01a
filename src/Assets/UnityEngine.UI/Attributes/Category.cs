using System;

/// <summary>
/// Abstract base class for FractionScript attributes.
/// </summary>
public abstract class FractionNodeAttributeBase : Attribute
{
    /// <summary>
    /// Specifies the category of this element on the Graph Editor.
    /// </summary>
    public string Category;

    /// <summary>
    /// Gets or sets the name displayed in the Graph Editor.
    /// </summary>
    /// <remarks>
    /// If not set then the name of the member is used.
    /// </remarks>
    public string DisplayName;

    /// <summary>
    /// Gets or sets the description of this element as it appears on the Graph Editor.
    /// </summary>
    public string Description;

    /// <summary>
    /// Specifies the search terms to use when looking up this element on the Graph Editor's search field.
    /// </summary>
    /// <remarks>
    /// These keywords are not displayed.
    /// </remarks>
    public string[] Keywords;

	/// <summary>
	/// Gets or sets a <see cref="Boolean"/> value specifying whether this element
	/// should be visible on the GraphLibrary or not.
	/// </summary>
	public bool HideInLibrary;
}
