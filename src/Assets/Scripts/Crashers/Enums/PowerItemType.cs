/*
 * Separates power items into power-ups and sponsors; PowerUp is zero.
 */
namespace Crashers
{
	public enum PowerItemType
	{
		PowerUp,
		Sponsor
	}

}
