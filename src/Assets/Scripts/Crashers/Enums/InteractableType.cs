namespace Crashers
{
	public enum InteractableType
	{
		None,
		EmptyPowerup,
		Pedestrian,
		Turbo,
		Afterburner,
		HotRod,
		ExtraPower,
		ExtraOffense,
		LesserSpottedAcmeDamageMagnifier,
		AcmeDamageMagnifier,
		TurboNutterBastardNitrous,
		MegaTurbo,
		EmptyPedestrian
	}
}
