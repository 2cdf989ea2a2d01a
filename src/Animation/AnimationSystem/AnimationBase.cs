/*
 * Drives a set of pivot Transforms through timed transitions and, on top of them, through short
 * curve-driven modifier effects. GoToTransition picks a transition from AnimationSettings and
 * records the pivots' current local pose as its start values. In normal mode it also queues the
 * transition and links the one it replaces so the two can blend. FixedUpdate drops finished
 * transitions from the queue and writes the current transition's sampled pose to each enabled
 * pivot. TriggerModifier starts a coroutine that writes curve values to a modifier's own
 * Transforms for its Duration. ApplyAnimationSettings must run first, because nearly every member
 * reads AnimationSettings.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Happy.Types;
using Range = Happy.Types.Range;
using System.Linq;
using Zenject;
using Happy.Coroutines;
using Happy.Extensions;
using Happy.WorldObjects.Components;
using Happy.AppSettings;

namespace Crashers
{
    /// <summary>
    /// A named effect that oscillates up to five Transforms for a fixed time, layered separately
    /// from the pivot transitions. ApplyAnimationSettings fills the Transform fields by matching
    /// serialized child names.
    /// </summary>
    [Serializable]
    public class AnimationModifier
    {
        public string Name;

        public Transform Position_Modifier;

        public Transform Rotation_Y_Modifier;

        public Transform Rotation_X_Modifier;

        public Transform Offset_Modifier;

        public Transform Rotation_Z_Modifier;

        /// <summary>
        /// Length of the effect in the same time units as ITimeProvider.Time; the coroutine runs
        /// while elapsed time is below it.
        /// </summary>
        public float Duration = 1;
        /// <summary>
        /// When on, each sampled value is multiplied by Damping evaluated at elapsed/Duration,
        /// without Frequency, so the curve can shape the amplitude over the whole effect.
        /// </summary>
        public bool EnableDamping;
        public AnimationCurve Damping;

        /// <summary>
        /// Each axis pairs a Range with a curve. The curve value is remapped from -1..1 onto the
        /// Range's Start..End, and a position or offset axis is skipped when its Range Length is
        /// not above zero.
        /// </summary>
        public Range PositionX;
        public AnimationCurve LerpCurvePositionX;

        public Range PositionY;
        public AnimationCurve LerpCurvePositionY;

        public Range PositionZ;
        public AnimationCurve LerpCurvePositionZ;

        public Range OffsetX;
        public AnimationCurve LerpCurveOffsetX;

        public Range OffsetY;
        public AnimationCurve LerpCurveOffsetY;

        public Range OffsetZ;
        public AnimationCurve LerpCurveOffsetZ;

        public Range RotationX;
        public AnimationCurve LerpCurveRotationX;

        public Range RotationY;
        public AnimationCurve LerpCurveRotationY;

        public Range RotationZ;
        public AnimationCurve LerpCurveRotationZ;

        /// <summary>
        /// Scales curve time, so the curve is read from 0 up to Frequency during one Duration; with
        /// Frequency 3, a looping curve can repeat three times.
        /// </summary>
        public float Frequency = 1;

        /// <summary>
        /// Shallow copy: the copy shares its Transform and AnimationCurve references with the
        /// settings entry.
        /// </summary>
        public AnimationModifier CreateInstance()
        {
            return (AnimationModifier)MemberwiseClone();
        }
    }

    /// <summary>
    /// Subclasses supply transition and modifier instances, the settings loading and per-frame
    /// extras through FixedUpdateExtension.
    /// </summary>
    public abstract class AnimationBase : MonoBehaviour
    {
        #region Animation Settings

        /// <summary>
        /// In preview mode the settings' own transition objects are played directly and are never
        /// queued or blended.
        /// </summary>
        private bool _PreviewMode = false;

        /// <summary>
        /// Injected clock used for start times and modifier timing; it must be set before any
        /// transition or modifier starts.
        /// </summary>
        [Inject]
        private ITimeProvider TimeProvider;

        #endregion

        #region Public Serialized Properties

        /// <summary>
        /// The five pivots are written by FixedUpdate. SaveStartValues, SaveResetPosition and
        /// ResetAnimation read or write all of them, so none may be null while transitions run.
        /// </summary>
        [Header("Pivots:")]

        public Transform Position_Pivot;

        public Transform Rotation_Y_Pivot;

        public Transform Rotation_X_Pivot;

        public Transform Offset_Pivot;

        public Transform Rotation_Z_Pivot;

        [Space(10)]
        public IAnimationSettings AnimationSettings;

        /// <summary>
        /// Turning preview on empties the queue, so queued transitions stop being cleaned up or
        /// blended.
        /// </summary>
        public bool PreviewMode
        {
            get { return _PreviewMode; }
            set
            {
                _PreviewMode = value;

                if(value)
                {
                    // Clear queue when we go to preview
                    AnimationQueue.Clear();
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True in preview mode. Otherwise it is true until the elapsed time passes the current
        /// transition's Duration: with StartTime 10 and Duration 1, it is still true at 11.0 and
        /// false at 11.2.
        /// </summary>
        public bool IsPlaying
        {
            get
            {

                if(PreviewMode)
                {
                    return true;
                }

                if(CurrentTransition == null)
                {
                    return false;
                }

                return (this.TimeProvider.Time - CurrentTransition.StartTime > CurrentTransition.Duration)
                    ? false
                    : true;
            }
        }

        /// <summary>
        /// Index of the last transition passed to GoToTransition; ResetAnimation replays it.
        /// </summary>
        public int ActiveTransitionId { get; private set; }

        public int TransitionCount
        {
            get
            {
                return AnimationSettings.Transitions.Length;
            }
        }

        public int ModifierCount
        {
            get
            {
				return AnimationSettings.Modifiers.Length;
            }
        }

        #endregion

        #region Protected - Fields

        /// <summary>
        /// Transition that we want to play
        /// </summary>
        protected AnimationTransitionBase CurrentTransition;

        /// <summary>
        /// If this instance is not null, both transition interpolate 
        /// </summary>
        protected AnimationTransitionBase PreviousTransition;

        #endregion

        #region Private - Fields

        // Saves start values for resetting the "Position_Pivot"
        private Vector3 SavedStartPos;
        private Vector3 SavedStartOffset;
        private Quaternion SavedStartRotX;
        private Quaternion SavedStartRotY;
        private Quaternion SavedStartRotZ;

        /// <summary>
        /// Serialized pool of modifier Transforms. ApplyAnimationSettings finds entries in it by
        /// name substring, and GetModifierTransform finds them by exact name.
        /// </summary>
        [SerializeField, HideInInspector] 
		private List<Transform> ModifierTransforms = new List<Transform>();

        /// <summary>
        /// Transitions that are still running or are still needed as a blend source; FixedUpdate
        /// removes each one once its normalized time reaches 1.
        /// </summary>
        private List<AnimationTransitionBase> AnimationQueue = new List<AnimationTransitionBase>();
        /// <summary>
        /// Scratch list so removals happen after the scan; removing inside the indexed loop would
        /// shift later entries and skip them.
        /// </summary>
        private List<AnimationTransitionBase> AnimationsToRemove = new List<AnimationTransitionBase>();

		/// <summary>
		/// Handles of started modifier coroutines, kept so that StopAllModifier can stop them;
		/// entries stay until that call.
		/// </summary>
		private List<Happy.Coroutines.Coroutine> Coroutines = new List<Happy.Coroutines.Coroutine>();


        #endregion

        #region Methods

        /// <summary>
        /// Throws for an id outside the Transitions array. The previous current transition becomes
        /// the blend source for the new one.
        /// </summary>
        public virtual void GoToTransition(int id, bool isMirrored = false)
        {

            if (id >= AnimationSettings.Transitions.Length || id < 0)
            {
                throw new System.Exception("Invalid transition ID: " + id);
            }

            this.ActiveTransitionId = id;
            PreviousTransition = CurrentTransition;
            // Normal mode clones the settings entry so that its runtime start values and links
            // stay per play; preview mode edits the settings object itself.
            CurrentTransition = (!PreviewMode) ? CreateTransitionInstance(id) : AnimationSettings.Transitions[id];
            CurrentTransition.IsMirrored = isMirrored;

            // Must come after CurrentTransition is assigned, because it writes the start pose into
            // that object; the new transition therefore begins from wherever the pivots are now.
            SaveStartValues();


            // Only queued transitions are checked by FixedUpdate for completion and for releasing
            // their blend source.
            if (!PreviewMode)
            {
                AnimationQueue.Add(CurrentTransition);
            }
        }

        protected abstract AnimationTransitionBase CreateTransitionInstance(int transitionId);

        protected abstract AnimationModifier CreateModifierInstance(int modifierId);

        /// <summary>
        /// Stamps start time and blend time, links the blend source outside preview mode, and
        /// snapshots all five pivots' local values. Overrides must call the base first so
        /// CurrentTransition is fully initialised.
        /// </summary>
        protected virtual void SaveStartValues()
        {
            CurrentTransition.StartTime = this.TimeProvider.Time;
            CurrentTransition.BlendTime = AnimationSettings.BlendTime;

            if (!PreviewMode)
            {
                CurrentTransition.PreviousTransition = PreviousTransition;
            }

            CurrentTransition.StartPos = Position_Pivot.localPosition;
            CurrentTransition.StartOffset = Offset_Pivot.localPosition;
            CurrentTransition.StartRotX = Rotation_X_Pivot.localRotation;
            CurrentTransition.StartRotY = Rotation_Y_Pivot.localRotation;
            CurrentTransition.StartRotZ = Rotation_Z_Pivot.localRotation;

        }

        /// <summary>
        /// Snapshot for ResetAnimation and ProperReset; before the first call those fields hold
        /// their default values.
        /// </summary>
        public void SaveResetPosition()
        {
            SavedStartPos = Position_Pivot.localPosition;
            SavedStartOffset = Offset_Pivot.localPosition;
            SavedStartRotX = Rotation_X_Pivot.localRotation;
            SavedStartRotY = Rotation_Y_Pivot.localRotation;
            SavedStartRotZ = Rotation_Z_Pivot.localRotation;
        }

        /// <summary>
        /// Restores the saved snapshot, then restarts the active transition so that its start
        /// values are taken from the restored pose.
        /// </summary>
        public virtual void ResetAnimation(bool isMirrored = false)
        {
            Position_Pivot.localPosition = SavedStartPos;
            Offset_Pivot.localPosition = SavedStartOffset;
            Rotation_X_Pivot.localRotation = SavedStartRotX;
            Rotation_Y_Pivot.localRotation = SavedStartRotY;
            Rotation_Z_Pivot.localRotation = SavedStartRotZ;

            //hack fix: before calling this function, the character IMMEDIATELY starts to go to the idle state
            //but sometimes it will "glitch" and go to the wrong idle state; this call will fix this glitch by
            //forcing the character's animation to go to the right idle state
            GoToTransition(ActiveTransitionId, isMirrored);
        }

        //only reset position
        public void ProperReset()
        {
            Position_Pivot.localPosition = SavedStartPos;
        }

        /// <summary>
        /// Linear search by Name; the first match wins. It passes the settings entry itself to the
        /// coroutine rather than an instance from CreateModifierInstance. Throws if no name
        /// matches.
        /// </summary>
        public void TriggerModifier(string name)
        {
            for (int i = 0; i < AnimationSettings.Modifiers.Length; i++)
            {
                if (name == AnimationSettings.Modifiers[i].Name)
                {
                    Coroutines.Add(Foundation.TaskManager.StartRoutine(Co_UpdateModifier(AnimationSettings.Modifiers[i]), string.Empty));
                    return;
                }
            }

            throw new Exception(string.Format("Could not find modifier '{0}'", name));
        }

        /// <summary>
        /// Throws for an id outside the Modifiers array; otherwise the coroutine gets the
        /// subclass's instance of that modifier.
        /// </summary>
        public void TriggerModifier(int id)
        {
            if(id < 0 || id >= AnimationSettings.Modifiers.Length)
            {
                throw new Exception(string.Format("Could not find modifier with ID '{0}'", id));
            }

            AnimationModifier mod = CreateModifierInstance(id);
            Coroutines.Add(Foundation.TaskManager.StartRoutine(Co_UpdateModifier(mod), string.Empty));
        }

		/// <summary>
		/// Every frame until Duration has elapsed, it writes each assigned modifier Transform from
		/// its curve, then zeroes the offset and rotation Transforms. Position_Modifier is not
		/// reset and keeps its last value.
		/// </summary>
		IEnumerator Co_UpdateModifier(AnimationModifier mod)
		{
            CheckIfSettingsAreLoaded();

			// Timing starts before the first yield, so the first write happens one frame later
			// with some time already elapsed.
			float startTime = this.TimeProvider.Time;
			while (this.TimeProvider.Time - startTime < mod.Duration)
			{ 
				// Wait one frame
				yield return new WaitForEndOfFrame();

                // Position
                if(mod.Position_Modifier != null)
                {
                    if (mod.PositionX.Length > 0)
                    {
                        // With Duration 2, Frequency 3 and 1 second elapsed, the curve is read at
                        // 1 / 2 * 3 = 1.5. On the last frame elapsed time can pass Duration
                        // slightly, so the read can go past Frequency.
                        var f = mod.LerpCurvePositionX.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                        // Adjust position
                        var pos = f.Remap(-1, 1, mod.PositionX.Start, mod.PositionX.End);
                        if (mod.EnableDamping)
                            pos *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                        // Read, change one component, write back: this keeps the other two axes,
                        // which may belong to the other position axis blocks.
                        var t = mod.Position_Modifier.localPosition;
                        t.x = pos;
                        mod.Position_Modifier.localPosition = t;
                    }

                    if (mod.PositionY.Length > 0)
                    {
                        var f = mod.LerpCurvePositionY.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                        // Adjust position
                        var pos = f.Remap(-1, 1, mod.PositionY.Start, mod.PositionY.End);
                        if (mod.EnableDamping)
                            pos *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                        var t = mod.Position_Modifier.localPosition;
                        t.y = pos;
                        mod.Position_Modifier.localPosition = t;
                    }

                    if (mod.PositionZ.Length > 0)
                    {
                        var f = mod.LerpCurvePositionZ.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                        // Adjust position
                        var pos = f.Remap(-1, 1, mod.PositionZ.Start, mod.PositionZ.End);
                        if (mod.EnableDamping)
                            pos *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                        var t = mod.Position_Modifier.localPosition;
                        t.z = pos;
                        mod.Position_Modifier.localPosition = t;
                    }
                }

                // Offset
                if (mod.Offset_Modifier != null)
                {
                    if (mod.OffsetX.Length > 0)
                    {
                        var f = mod.LerpCurveOffsetX.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                        // Adjust position
                        var pos = f.Remap(-1, 1, mod.OffsetX.Start, mod.OffsetX.End);
                        if (mod.EnableDamping)
                            pos *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                        var t = mod.Offset_Modifier.localPosition;
                        t.x = pos;
                        mod.Offset_Modifier.localPosition = t;
                    }

                    if (mod.OffsetY.Length > 0)
                    {
                        var f = mod.LerpCurveOffsetY.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                        // Adjust position
                        var pos = f.Remap(-1, 1, mod.OffsetY.Start, mod.OffsetY.End);
                        if (mod.EnableDamping)
                            pos *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                        var t = mod.Offset_Modifier.localPosition;
                        t.y = pos;
                        mod.Offset_Modifier.localPosition = t;
                    }

                    if (mod.OffsetZ.Length > 0)
                    {
                        var f = mod.LerpCurveOffsetZ.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                        // Adjust position
                        var pos = f.Remap(-1, 1, mod.OffsetZ.Start, mod.OffsetZ.End);
                        if (mod.EnableDamping)
                            pos *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                        var t = mod.Offset_Modifier.localPosition;
                        t.z = pos;
                        mod.Offset_Modifier.localPosition = t;
                    }
                }

                // Rotation Y
                if (mod.Rotation_Y_Modifier != null)
                {
                    // Get curve value
                    var f = mod.LerpCurveRotationY.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                    // Adjust rot
                    var rotY = f.Remap(-1, 1, mod.RotationY.Start, mod.RotationY.End);
                    // Unlike the position and offset blocks, the rotation blocks have no Length
                    // check, and each writes a whole euler vector, so the Transform's other two
                    // local angles are set to zero every frame.
                    if (mod.EnableDamping)
                        rotY *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                    // Create new euler angles
                    var eulerAngles = new Vector3(0, rotY, 0);

                    // Apply new angles
                    mod.Rotation_Y_Modifier.localEulerAngles = eulerAngles;
                }

                // Rotation X
                if (mod.Rotation_X_Modifier != null)
                {
                    // Get curve value
                    var f = mod.LerpCurveRotationX.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                    // Adjust rot
                    var rotX = f.Remap(-1, 1, mod.RotationX.Start, mod.RotationX.End);

                    // Damping
                    if (mod.EnableDamping)
                        rotX *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                    // Create new euler angles
                    var eulerAngles = new Vector3(rotX, 0, 0);

                    // Apply new angles
                    mod.Rotation_X_Modifier.localEulerAngles = eulerAngles;
                }

                if (mod.Rotation_Z_Modifier != null)
                {
                    // Get curve value
                    var f = mod.LerpCurveRotationZ.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration * mod.Frequency);

                    // Adjust rot
                    var rotZ = f.Remap(-1, 1, mod.RotationZ.Start, mod.RotationZ.End);

                    // Damping
                    if (mod.EnableDamping)
                        rotZ *= (mod.Damping.Evaluate((this.TimeProvider.Time - startTime) / mod.Duration));

                    // Create new euler angles
                    var eulerAngles = new Vector3(0, 0, rotZ);

                    // Apply new angles
                    mod.Rotation_Z_Modifier.localEulerAngles = eulerAngles;
                }
            }

            // Reset value to 0
            if(mod.Offset_Modifier != null)
            {
                // Offset and rotation Transforms return to zero when the effect ends; they are
                // assumed to sit at zero when idle.
                mod.Offset_Modifier.localPosition = Vector3.zero;
            }

            if (mod.Rotation_X_Modifier != null)
            {
                mod.Rotation_X_Modifier.localEulerAngles = Vector3.zero;
            }

            if (mod.Rotation_Y_Modifier != null)
            {
                mod.Rotation_Y_Modifier.localEulerAngles = Vector3.zero;
            }

            if (mod.Rotation_Z_Modifier != null)
            {
                mod.Rotation_Z_Modifier.localEulerAngles = Vector3.zero;
            }
        }

		/// <summary>
		/// Only clears the current transition; queued entries stay and are removed by FixedUpdate
		/// as they finish, and the pivots keep their last pose.
		/// </summary>
		public void StopAllTransitions ()

		{
			CurrentTransition = null;
		}

		/// <summary>
		/// Puts the Z pivot back to the rotation captured when the current transition started; does
		/// nothing with no current transition.
		/// </summary>
		public void ResetZRotation()
		{

			if (CurrentTransition != null)
				Rotation_Z_Pivot.localRotation = CurrentTransition.StartRotZ;
		}

		/// <summary>
		/// Stops every recorded modifier routine, then forgets them; Transforms keep whatever
		/// values the stopped routines last wrote.
		/// </summary>
		public void StopAllModifier ()

		{
			for (int i = 0; i < Coroutines.Count; i++)
				Foundation.TaskManager.StopRoutine(Coroutines[i]);
			Coroutines.Clear();
		}

        /// <summary>
        /// Cleans up the queue first, so a transition that finished this step clears
        /// CurrentTransition and no sampling happens.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            for(int i = 0; i < AnimationQueue.Count; i++)
            {

                // Once a blend source is finished, the link is cut so later samples of this
                // transition stop blending, and the finished object can be dropped.
                if (AnimationQueue[i].PreviousTransition != null &&
                    AnimationQueue[i].PreviousTransition.NormalizedTimeInTransition >= 1)
                {
                    AnimationsToRemove.Add(AnimationQueue[i].PreviousTransition);

                    // Make sure we clear references!
                    AnimationQueue[i].PreviousTransition = null;
                }

                // A finished current transition is nulled, so the pivots stay on their last
                // sampled pose.
                if(AnimationQueue[i].NormalizedTimeInTransition >= 1)
                {
                    AnimationsToRemove.Add(AnimationQueue[i]);

                    // Make sure the "current transition" is reset
                    if(AnimationQueue[i] == CurrentTransition)
                    {
                        CurrentTransition = null;
                    }
                }
            }

            for(int i = 0; i < AnimationsToRemove.Count; i++)
            {
                AnimationQueue.Remove(AnimationsToRemove[i]);
            }
            AnimationsToRemove.Clear();

            // Also stops sampling when the current transition's duration has passed by the
            // injected clock but it is not yet removed.
            if (CurrentTransition == null || !IsPlaying)
            {
                return;
            }

            // Each pivot is written only when its Change flag is set, so disabled channels keep
            // the value left by earlier transitions.
            if(CurrentTransition.Change_Position)
            {
                Position_Pivot.localPosition = CurrentTransition.SamplePosition();
            }

            if(CurrentTransition.Change_Offset)
            {
                Offset_Pivot.localPosition = CurrentTransition.SampleOffset();
            }

            if (CurrentTransition.Change_Rot_Y)
            {
                Rotation_Y_Pivot.localRotation = CurrentTransition.SampleRotationY();
            }

            if (CurrentTransition.Change_Rot_X)
            {
                Rotation_X_Pivot.localRotation = CurrentTransition.SampleRotationX();
            }

            if(CurrentTransition.Change_Rot_Z)
            {
                Rotation_Z_Pivot.localRotation = CurrentTransition.SampleRotationZ();
            }

            // Runs only while a transition is playing, after the base pivots are written, so
            // subclasses can rely on CurrentTransition being non-null.
            FixedUpdateExtension();
        }

        protected abstract void FixedUpdateExtension();

        /// <summary>
        /// Returns "N/A" when settings are missing or the array is null or empty; otherwise it
        /// indexes with id directly.
        /// </summary>
        public string GetTransitionName(int id)
        {
            if (this.AnimationSettings != null && this.AnimationSettings.Transitions != null && this.AnimationSettings.Transitions.Length > 0)
            {
                return this.AnimationSettings.Transitions[id].Name;
            }

            return "N/A";
        }

        /// <summary>
        /// Same guard as GetTransitionName, applied to the Modifiers array.
        /// </summary>
        public string GetModifierName(int id)
        {
            if (this.AnimationSettings != null && this.AnimationSettings.Modifiers != null && this.AnimationSettings.Modifiers.Length > 0)
            {
                return this.AnimationSettings.Modifiers[id].Name;
            }

            return "N/A";
        }

		/// <summary>
		/// Creates the list on demand, because a serialized list can come back null, and adds each
		/// Transform once.
		/// </summary>
		public void AddModifierTransform(Transform transformToAdd)
		{
			if (ModifierTransforms == null)
				ModifierTransforms = new List<Transform>();

            if(!ModifierTransforms.Contains(transformToAdd))
            {
                ModifierTransforms.Add(transformToAdd);
            }
		}

		/// <summary>
		/// Exact name match, first hit; throws rather than returning null.
		/// </summary>
		public Transform GetModifierTransform(string transformName)
		{
			Transform modifierTransform = ModifierTransforms.Find(element => element.name == transformName);

			if (modifierTransform == null)
            {
				throw new System.Exception("Could not find requested transform: " + transformName);
            }

			return modifierTransform;
		}

        /// <summary>
        /// Subclasses load the named asset and pass it to ApplyAnimationSettings.
        /// </summary>
        public abstract void InitWithAnimationSettings(string assetFile);

        /// <summary>
        /// Binds the modifier Transforms onto the settings' own modifier entries, so later
        /// instances made from those entries share them.
        /// </summary>
        public void ApplyAnimationSettings(IAnimationSettings settings)
        {
            this.AnimationSettings = settings;

            // If the list contains empty elements, remove everything, they might be outdated - we want to replace them with new stuff if necessary!
            if (this.ModifierTransforms.Contains(null))
            {
                // After clearing, no Transform is bound by the loop below until
                // AddModifierTransform refills the list.
                this.ModifierTransforms.Clear();
            }

            // Instantiate new empty list
            List<Transform> instantiateModifiers;

            // For each modifier, it collects Transforms whose name contains the modifier's Name.
            // For a modifier named Shake, a Transform named Shake_Offset_Modifier holds the enum
            // name Offset_Modifier and becomes its Offset_Modifier.
            for(int i = 0; i < this.AnimationSettings.Modifiers.Length; i++)
            {
                // Substring match, so a modifier name that is part of another's name also picks up
                // that modifier's Transforms.
                instantiateModifiers = this.ModifierTransforms.FindAll(element => element.name.Contains(this.AnimationSettings.Modifiers[i].Name));

                instantiateModifiers.ForEach(delegate (Transform element)
                {
                    // Checks run in this order and the first type name found wins; a Transform
                    // whose name fits none of them is ignored.
                    if (element.name.Contains(AnimationModifierTransformType.Offset_Modifier.ToString()))
                    {
                        this.AnimationSettings.Modifiers[i].Offset_Modifier = element;
                    }
                    else if (element.name.Contains(AnimationModifierTransformType.Position_Modifier.ToString()))
                    {
                        this.AnimationSettings.Modifiers[i].Position_Modifier = element;
                    }
                    else if (element.name.Contains(AnimationModifierTransformType.Rotation_Modifier_X.ToString()))
                    {
                        this.AnimationSettings.Modifiers[i].Rotation_X_Modifier = element;
                    }
                    else if (element.name.Contains(AnimationModifierTransformType.Rotation_Modifier_Y.ToString()))
                    {
                        this.AnimationSettings.Modifiers[i].Rotation_Y_Modifier = element;
                    }
                    else if (element.name.Contains(AnimationModifierTransformType.Rotation_Modifier_Z.ToString()))
                    {
                        this.AnimationSettings.Modifiers[i].Rotation_Z_Modifier = element;
                    }
                });
            }
        }

        /// <summary>
        /// Guard at coroutine start; throws when no settings were applied.
        /// </summary>
        private void CheckIfSettingsAreLoaded()
        {
            if (this.AnimationSettings == null)
            {
                throw new System.Exception("AnimationBase: No settings loaded!");
            }
        }

        /// <summary>
        /// True when the settings define at least one modifier; throws if AnimationSettings is
        /// null.
        /// </summary>
        public bool NeedsSerializedModifierTransforms()
        {
            return this.ModifierCount > 0;
        }

        /// <summary>
        /// False for a null or empty list.
        /// </summary>
        public bool HasSerialzedModifierTransforms()
        {
			return ModifierTransforms != null && ModifierTransforms.Count > 0;
        }

        /// <summary>
        /// True only when none of the five pivots is assigned.
        /// </summary>
        public bool AllPivotsEmpty()
        {
            return this.Position_Pivot == null && this.Offset_Pivot == null && this.Rotation_X_Pivot == null && this.Rotation_Y_Pivot == null && this.Rotation_Z_Pivot == null;
        }

        #endregion   
    }
}
