using System;
using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// This class is handling the action moments behaviours and states.
    /// </summary>
    public class ActionMoment 
    {

        /// <summary>
        /// Stores the asset loaded for the Action Moment.
        /// </summary>
        public GameObject ActionMomentGameObject { get; set; }

        /// <summary>
        ///  The index of the roll that holds this Action Moment. 
        ///  Zero based alignment because we store the index from the RollRuntimeController's ActionMomentList.
        ///  Simple way for the animator to connect to the animations.
    	/// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Position where the action moment is placed.
        /// </summary>
        public Vector3 SpawnPosition { get; set; }

        /// <summary>
        /// Gets the filled in value after the player triggered the action.
        /// </summary>
        public GearShiftTiming AchievedTiming { get; set; }

        /// <summary>
        /// Gets the filled in value after the player triggered the action.
        /// </summary>
        public float AchievedBoostAmount { get; set; }

        /// <summary>
        /// Highlighter if the the action moment is already collided.
        /// </summary>
        public bool Collided { get; set; }

        /// <summary>
        /// Highlighter if the the action moment is currently visible.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Highlights if the Moment is empty of no gems/powerups.
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// The animator controller of the Moment visual.
        /// </summary>
        public Animator ActionMomentAnimator { get; set; }

        /// <summary>
		/// Show the current object. 
		/// </summary>
        public void Show()
        {
            // ActionMomentGameObject must be assigned before Show is called, or this throws.
            // Activating the object also re-enables its components, the animator included.
            ActionMomentGameObject.SetActive(true);
        }

        /// <summary>
		/// Hide the current object. 
		/// </summary>
        public void Hide()
        {
            // Deactivating the object stops its components, so the animator does not run while
            // hidden. Show and Hide never change Collided or IsVisible.
            ActionMomentGameObject.SetActive(false);
        }
    }
}
