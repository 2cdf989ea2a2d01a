/*
 * Status effect kinds, read through IStatusEffect.Type and IEntityWithStats.HasEffect.
 */
namespace Crashers
{
	public enum StatusEffectType
	{
		Generic,
		TestEffect,
		GearShiftAccelerationBoost,
		PowerUp,
		CarUpgrade,
		
		SpeedOverrideEffect
	}
}
