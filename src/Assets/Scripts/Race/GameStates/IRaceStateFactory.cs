namespace Crashers.GameStates.Race
{
    /// <summary>
    /// Creates the race's states; RaceState hands it the track of the race before the race state machine starts.
    /// </summary>
    public interface IRaceStateFactory
    {
        void Setup(TrackController trackController, TrackModel trackModel);
    }
}
