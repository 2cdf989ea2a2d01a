using UnityEngine;
using System;
using Happy.Feedback_;

namespace Crashers
{
    // AnimatorController parameter entries
    public enum CarAninmationTransitions
    {
        /// <summary>
        /// Order fixes the values 0, 1, 2 used to index Transitions, so the asset's array must
        /// follow this order.
        /// </summary>
        Idle,
        LaneShiftOut,
        LaneShiftIn
    }

    /// <summary>
    /// CarAnimationTransition class stores information about the animation transitions settings for CarAnimation class.
    /// </summary>
    [System.Serializable()]
    public class CarAnimationTransition : AnimationTransitionBase
    {

    }
}
