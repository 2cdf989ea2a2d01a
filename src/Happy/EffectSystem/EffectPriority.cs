namespace Happy.EffectSystem
{
	/// <summary>
	/// How much an effect matters; an effect plays only if its priority is at least the provider's (ordered low to high).
	/// </summary>
	public enum EffectPriority
	{
		Low,
		Medium,
		High
	}
}
