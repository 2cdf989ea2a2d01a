/*
 * Animation script for the player car that loads its settings asset from Resources and scales
 * lane-shift timing. Settings come from "CarAnimationSettings/<assetFile>" and are handed to the
 * base class through ApplyAnimationSettings. When the base class asks for transition or modifier
 * instances, the two lane-shift transitions and the modifier named "OOC" have their Duration
 * multiplied by LaneShiftDurationMultiplier.
 */
using FeedbackLog = Happy.Feedback_.Feedback;
using System;
using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// The CarAnimation class constructs an animation script responsible for the animation states and events of the
    /// main character's car (left and right lane shifting and the out-of-control effect).
    /// </summary>
    public class CarAnimation : AnimationBase
    {
        const String LOG_TAG = "CarAnimation";
        const String CONFIG_FOLDER = "CarAnimationSettings";
        [SerializeField]
        private float _laneShiftDurationMultiplier = 1.0f;

        public float LaneShiftDurationMultiplier
        {
            get { return _laneShiftDurationMultiplier; }
        }

        //-- Methods
        protected override void FixedUpdateExtension()
        { }

        /// <summary>
        /// Sets the multiplier before loading so it is already in place when instances are created
        /// from the new settings.
        /// </summary>
        public void InitWithAnimationSettings(String assetFile, float laneShiftDurationMultiplier)
        {
            this._laneShiftDurationMultiplier = laneShiftDurationMultiplier;
            InitWithAnimationSettings(assetFile);
        }

        public override void InitWithAnimationSettings(String assetFile)
        {
            FeedbackLog.Log(LOG_TAG, "Loading car animation: " + assetFile);

            // A missing or wrongly typed asset makes Resources.Load return null, which is turned
            // into an exception.
            CarAnimationSettings animSettings = Resources.Load<CarAnimationSettings>(CONFIG_FOLDER + "/" + assetFile);
            if (animSettings == null)
            {
                throw new Exception("CarAnimation: Failed to load settings!");
            }
            ApplyAnimationSettings(animSettings);
        }

        protected override AnimationTransitionBase CreateTransitionInstance(int transitionId)
        {
            var transition = this.AnimationSettings.Transitions[transitionId].CreateInstance<CarAnimationTransition>();

            if (transitionId == (int)CarAninmationTransitions.LaneShiftIn ||
                transitionId == (int)CarAninmationTransitions.LaneShiftOut)
            {
                // E.g. a LaneShiftOut duration of 0.4 with a multiplier of 1.5 becomes 0.6; the
                // Idle transition keeps its duration.
                transition.Duration *= LaneShiftDurationMultiplier;
            }

            return transition;
        }

        protected override AnimationModifier CreateModifierInstance(int modifierId)
        {
            AnimationModifier newModifier = this.AnimationSettings.Modifiers[modifierId].CreateInstance();

            if (newModifier.Name == "OOC")
            {
                newModifier.Duration *= LaneShiftDurationMultiplier;
            }

            return newModifier;
        }

    }
}
