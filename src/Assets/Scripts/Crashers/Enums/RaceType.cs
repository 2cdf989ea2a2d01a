/*
 * Race modes; Lanes is the sole member, so default values are Lanes.
 */
namespace Crashers
{
	public enum RaceType
	{
		Lanes
	}
}
