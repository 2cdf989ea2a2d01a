/*
 * Per-car timing for one lane action: five phase durations add up to CompleteActionTime, which is
 * converted to track distance at top speed.
 */
using System;

namespace Crashers
{
    [Serializable]
    public class CarTimingData
    {
        public float CarMaxSpeed;
        public float MoveToLaneTime;
        public float OutOfControlTimeOnLaneTime;
        public float InControlOnLaneTime;
        public float MoveToCenterTime;
        public float OutOfControlOnCenterTime;

        public float CompleteActionTime
        {
            get
            {
                return MoveToLaneTime + OutOfControlTimeOnLaneTime + InControlOnLaneTime + MoveToCenterTime +
                       OutOfControlOnCenterTime;
            }
        }

        /// <summary>
        /// For example, phases totalling 2 s at a CarMaxSpeed of 40 give 80 units of track.
        /// </summary>
        public float CompleteActionDistance
        {
            get
            {
                return CompleteActionTime * CarMaxSpeed;
            }
        }
    }

}
