/*
 * Material names as string constants, which the compiler copies into each caller.
 */
namespace Crashers
{
	public static class Materials 
	{
		public const string Steel = "Steel";
		public const string Plutonium = "Plutonium";
		public const string Cryptonite = "Cryptonite";
	}
}
