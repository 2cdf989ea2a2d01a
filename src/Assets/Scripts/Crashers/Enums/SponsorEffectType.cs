/*
 * Sponsor effect kinds; None is zero and CurrencyBoost is one.
 */
namespace Crashers
{
	public enum SponsorEffectType
	{
		None,

		CurrencyBoost,
	}
}
