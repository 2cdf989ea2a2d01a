/*
 * Stat mod kinds with explicit values zero to four, BaseFlat through Override.
 */
namespace Crashers
{
	public enum StatModType
	{
		BaseFlat = 0,
		Additive = 1,
		Multiplicative = 2,
		Flat = 3,
		Override = 4
	}
}
