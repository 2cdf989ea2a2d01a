namespace Raltebex
{
	/// <summary>
	/// What a ScriptSymbol names: a literal value, a local, a field of the script class, a function, or an input of the fraction.
	/// </summary>
	public enum SymbolType
	{
		Literal,
		Local,
		Field,
		Function,
		FractionInput
	}
}
