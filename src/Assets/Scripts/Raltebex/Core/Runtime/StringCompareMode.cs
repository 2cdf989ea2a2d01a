namespace Raltebex
{
    /// <summary>
    /// How StringFunctions.CompareStrings compares its two strings.
    /// </summary>
    public enum StringCompareMode
    {
        Equal,
        NotEqual,
        Substring,
        AContainsB,
        BContainsA
    }
}
