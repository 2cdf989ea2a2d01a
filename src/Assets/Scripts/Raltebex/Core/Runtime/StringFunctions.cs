/*
 * String utilities exposed as script functions: a comparison with several modes, conversion of any
 * object to text, and concatenation.
 */
namespace Raltebex
{
    public static class StringFunctions
    {
        [FractionFunction(Category = "Utilities/String")]
        public static bool CompareStrings(string stringA, string stringB, StringCompareMode mode)
        {
            bool result = false;

            // A null stringA throws in every handled mode. An empty argument is contained in any
            // string, so AContainsB with stringB "" is true.
            switch (mode)
            {
                case StringCompareMode.Equal:
                    result = stringA.Equals(stringB);
                    break;
                case StringCompareMode.NotEqual:
                    result = !stringA.Equals(stringB);
                    break;
                case StringCompareMode.Substring:
                    // True when either string contains the other, e.g. "cat" and "concatenate" in
                    // either order.
                    result = stringA.Contains(stringB) || stringB.Contains(stringA);
                    break;
                case StringCompareMode.AContainsB:
                    result = stringA.Contains(stringB);
                    break;
                case StringCompareMode.BContainsA:
                    result = stringB.Contains(stringA);
                    break;
            }

            return result;
        }

        [FractionFunction(Category = "Utilities/String")]
        public static string ToString(object objectToParse)
        {
            // Throws NullReferenceException when the argument is null.
            return objectToParse.ToString();
        }

        [FractionFunction(Category = "Utilities/String")]
        public static string MergeStrings(string startString, string endString)
        {
            // Null operands concatenate as empty, so null plus "a" gives "a".
            return startString + endString;
        }
    }
}
