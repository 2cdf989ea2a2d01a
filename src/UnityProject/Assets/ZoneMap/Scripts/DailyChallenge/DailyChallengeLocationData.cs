/*
 * Location data with no extra fields; its constructor only tags it as a DailyChallenge location.
 */
namespace Crashers
{
    public class DailyChallengeLocationData : LocationData
    {
        public DailyChallengeLocationData(LocationPackage locationPackage) : base(locationPackage)
        {
            Type = LocationType.DailyChallenge;
        }
    }
}
