using System;
using System.Linq;
using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// Tuning asset for spawn-list generation; distances are measured along the track.
    /// </summary>
    [Serializable]
    public class InteractableSpawnData : ScriptableObject
    {
        public float MinDistanceBetweeenActions;
        public float MaxDistanceBetweenActions;
        public AnimationCurve DistanceDistribution;
        public int PowerupCount;
        public float PowerupBracketDistance;
        public int PedestrianProportion;
        public int EmptyActionsProportion;

        public int PedestrianMinCountPerGroup;
        public int PedestrianMaxCountPerGroup;
        public float PedestrianMaxJumpDistance;
        public float PedestrianMinJumpDistance;

        public float PedGroupLengthOnTrack;
        public float SinglePedLengthOnTrack;

        /// <summary>
        /// RecalculateSpawnList overwrites this from the scene's start and crash points.
        /// </summary>
        public float TrackLength;
        public int RandomSeed;

        public float PedestrianSideOffset;

        public float BlockedDistanceFromStart;
        public float BlockedDistanceFromCrashPoint;

        /// <summary>
        /// Width of the spacing range, e.g. 10 to 25 gives 15.
        /// </summary>
        public float DistanceDifferenceBetweenActions
        {
            get
            {
                return MaxDistanceBetweenActions - MinDistanceBetweeenActions;
            }
        }

        public float TrackLengthReservedForPowerups
        {
            get
            {
                return PowerupBracketDistance * PowerupCount;
            }
        }

        /// <summary>
        /// Track left for action brackets after the blocked zones and the powerup brackets.
        /// Example: 500 - 30 - 50 - 3 × 40 = 300. It goes negative when those parts exceed
        /// TrackLength.
        /// </summary>
        public float TrackLengthAvailableForBrackets
        {
            get
            {
                return TrackLength - BlockedDistanceFromCrashPoint - BlockedDistanceFromStart - TrackLengthReservedForPowerups;
            }
        }
    }
}
