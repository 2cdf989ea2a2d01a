/*
 * Lists the three sources an impact force value can come from.
 */
namespace Crashers
{
	public enum ImpactForceSource
	{
		GearShift,
		Powerup,
		Launch
	}
}
