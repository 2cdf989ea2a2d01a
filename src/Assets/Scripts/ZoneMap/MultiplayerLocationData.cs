/*
 * Location data with no extra fields; its constructor only tags it as a Multiplayer location.
 */
namespace Crashers
{
    public class MultiplayerLocationData : LocationData
    {
        public MultiplayerLocationData(LocationPackage locationPackage) : base(locationPackage)
        {
            Type = LocationData.LocationType.Multiplayer;
        }
    }
}
