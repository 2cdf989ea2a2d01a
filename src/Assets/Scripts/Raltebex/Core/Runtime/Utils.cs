/*
 * Two script functions: a Forward that does nothing and a validity test that rejects null and
 * empty strings.
 */
namespace Selrania
{
    public class Utils
    {
		[FractionFunction(Category = "Utilities")]
		public static void Forward()
		{
			
		}

		[FractionFunction]
		public static bool IsObjectValid(object testObject)
		{
			if(testObject == null)
			{
				return false;
			}
		    
		    // Only null or "" fail. Whitespace strings and any other object, e.g. 0 or false,
		    // pass.
		    if(testObject is string && string.IsNullOrEmpty((string)testObject))
		    {
                return false;
            }

			return true;
		}

    }
}
