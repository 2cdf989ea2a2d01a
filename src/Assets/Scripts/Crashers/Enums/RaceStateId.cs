/*
 * Race state ids, also used by ITrackControllerStrategy and ITrackViewStrategy.
 */
namespace Crashers
{
	public enum RaceStateId
	{
		None,
		CarPorn,
		CountDown,
		Drive,
		Crash,
		Result,
		GenericPopup
	}
}
