namespace Fraction
{
	// The FractionScript attributes under the namespace that some files name them by ([Fraction.FractionEvent],
	// using Fraction;): the same attributes as the global ones.
	public class FractionEventAttribute : global::FractionEventAttribute {}

	public class FractionFunctionAttribute : global::FractionFunctionAttribute {}

	public class FractionTypeAttribute : global::FractionTypeAttribute {}
}
