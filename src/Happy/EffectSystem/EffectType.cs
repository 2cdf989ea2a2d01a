namespace Happy.EffectSystem
{
	/// <summary>
	/// The kind of an effect: its Effect class less the prefix "Effect" (as the EffectGenericsGenerator writes it).
	/// </summary>
	public enum EffectType
	{
		Composition,
		Particles,
		SpeedLines,
		None
	}
}
