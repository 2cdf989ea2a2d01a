namespace Crashers
{
    /// <summary>
    /// One thing on the track the car can run into (a pedestrian, a power-up pick-up) or an empty action slot, as the
    /// InteractableSpawner lays them out: its place is given from the player's start position (along the track) and
    /// from the track's middle (to the side); the bracket is the stretch of track on which the player acts for it.
    /// </summary>
    public class InteractableData
    {
        public int Id;
        public InteractableType Type;

        public float PositionOffsetAlongTrack;
        public float PositionOffsetToSide;

        public float BracketPositionOffsetAlongTrack;
        public float ActionLengthOnTrack;

        public InteractableHitTiming HitTiming;

        // the car has come close enough that a power-up can no longer kill it
        public bool BeenHit;

        // a pedestrian-killing power-up will kill it before the car reaches it
        public bool PUPWillKill;

        // a pedestrian-killing power-up has shot at it
        public bool ShotAt;

        // the slot of the repulse effect aimed at it, -1 for none
        public int RepId = -1;

        /// <summary>
        /// The car can hit (or miss) it: pedestrians and power-ups, not the empty slots nor the pedestrians standing aside.
        /// </summary>
        public bool CanHit
        {
            get
            {
                return Type != InteractableType.None && Type != InteractableType.EmptyPowerup && Type != InteractableType.EmptyPedestrian;
            }
        }

        /// <summary>
        /// The player's car is at most distance before it (or already past it).
        /// </summary>
        public bool IsInRangeFromCar(TrackModel trackModel, float distance)
        {
            float position = trackModel.PlayerStartPos.z + PositionOffsetAlongTrack;
            return trackModel.PlayerCar.Model.Position.z >= position - distance;
        }
    }
}
