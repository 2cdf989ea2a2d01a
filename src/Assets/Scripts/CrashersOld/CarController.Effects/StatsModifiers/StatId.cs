/*
 * Keys for the stats dictionary of IEntityWithStats. Values are implicit, so inserting a member
 * shifts the number of every later one.
 */
namespace Crashers
{
	public enum StatId
	{
		BaseIF,
		Armor,
		Power,
		Handling,

		TachoSinkSpeed,
		TachoRiseSpeed,
		ImpactForce,
		ImpactForceSpeed,
		AdditionalImpactForcePerSecond,
		Acceleration,
		MaxAccelerationSpeedMultiplier,
		MaxAccelerationMultiplier,
		Speed,
		LaneshiftDurationMultiplier,
		AdditionalCrashDamageMultiplier,
		WeightDividend,

		MinHealth,
		MaxHealth,
		FullHealth,
		CurrentHealth,
		HealthRegenDuration,
		CreditBonus,
		MaterialBonus,
		Ped,
		Tranny
	}
}
