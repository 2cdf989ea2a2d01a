namespace Raltebex
{
	/// <summary>
	/// The back end a fraction class is compiled by. No back end of the compiler is in the game, so none is named here.
	/// </summary>
	public enum ScriptBackend
	{
	}
}
