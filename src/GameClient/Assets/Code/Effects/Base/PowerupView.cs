namespace Crashers
{
    using Foundation;
    using Happy;
    using Happy.Effects;
    using Happy.Extensions;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Represents the base of a powerup effects view stuff.
    /// </summary>
    public class PowerupView : IPowerupView
    {
        /// <summary>
        /// The effects loop
        /// </summary>
        protected AudioObject LoopSound;

        /// <summary>
        /// Used by subclasses for one-shot sounds and, through StartLoopSound, for the single
        /// reusable loop.
        /// </summary>
        protected IAudioController AudioController;

        /// <summary>
        /// The log tag
        /// </summary>
        private string LOG_TAG = "PowerupView";

        /// <summary>
        /// The reference counter
        /// </summary>
        private int ReferenceCounter;

        /// <summary>
        /// The effects at location
        /// </summary>
        private Dictionary<EffectLocationRig.EffectLocation, List<Happy.EffectSystem.EffectId>> _effectsAtLocation;

        private List<Happy.EffectSystem.EffectId> _usedEffectIds;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerupView"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="audioController">The audio controller</param>
        /// <param name="pedPowerUp">Wether this is a ped powerup</param>
        /// <param name="shiftPowerUp">Wether this is a shift powerup</param>
        /// <param name="armourPowerUp">Wether this is a armour powerup</param>
        public PowerupView(string id, IAudioController audioController, bool pedPowerUp = false, bool shiftPowerUp = false, bool armourPoweruP = false)
        {
            this.Id = id;
            this.AudioController = audioController;
            PedPowerUp = pedPowerUp;
            ShiftPowerUp = shiftPowerUp;
            ArmourPoweruP = armourPoweruP;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [ped power up].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ped power up]; otherwise, <c>false</c>.
        /// </value>
        public bool PedPowerUp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [shift power up].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [shift power up]; otherwise, <c>false</c>.
        /// </value>
        public bool ShiftPowerUp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [armour power up].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [armour power up]; otherwise, <c>false</c>.
        /// </value>
        public bool ArmourPoweruP { get; private set; }

        /// <summary>
        /// Gets the effects at location mapping.
        /// </summary>
        /// <value>
        /// The effects at location mapping.
        /// </value>
        public Dictionary<EffectLocationRig.EffectLocation, List<Happy.EffectSystem.EffectId>> EffectsAtLocation
        {
            get
            {
                // Built on first access, not in the constructor, so overrides of
                // GetEffectsOnLocations that read subclass fields, such as a car id, see them
                // already set. The map is then cached for the life of the view.
                if (this._effectsAtLocation == null)
                    this._effectsAtLocation = this.GetEffectsOnLocations();

                return this._effectsAtLocation;
            }
        }

        private List<Happy.EffectSystem.EffectId> UsedEffectIds
        {
            get
            {
                if (this._usedEffectIds == null)
                    this._usedEffectIds = LoadUsedEffectIds();

                return this._usedEffectIds;
            }
        }

        /// <summary>
        /// Load effects associated with this view.
        /// </summary>
        /// <param name="view">
        /// The car view affected.
        /// </param>
        /// <returns>
        /// The task the can be waited on.
        /// </returns>
        public Task LoadEffects(CarView view)
        {
            // Only LoadEffects raises the count; Activate does not. Each LoadEffects call must be
            // paired with one Deactivate, and effects and the loop sound stop only when the count
            // returns to zero.
            this.ReferenceCounter++;
            // Ids are deduplicated, so a list naming the same effect several times loads it once.
            var effects = this.LoadUsedEffectIds();
            return view.EffectLocationRig.LoadEffectsForLocation(effects);
        }

        /// <summary>
        /// Activate this instance.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="flipped"></param>
        public virtual void Activate(CarView view, bool flipped, Vector3 offset)
        {
            this.StartSoundEffects(view);

            foreach (var pair in this.EffectsAtLocation)
            {
                var loc = pair.Key;

                // Duplicates are not collapsed here: an effect listed five times is spawned and
                // played five times at that location.
                foreach (var effectId in pair.Value)
                {
                    Happy.EffectSystem.Effect effect = view.EffectLocationRig.SpawnEffectAtLocation(effectId.ToString(), loc);
                    effect.transform.Freeze(true, true, true);
                    view.EffectLocationRig.PlayEffectAtLocation(effectId.ToString(), loc);

                    // The offset is added to the local position the rig gave the effect, after it
                    // has started playing.
                    var position = effect.transform.localPosition;
                    position += offset;
                    effect.transform.localPosition = position;

                    // Mirrors on X by replacing the whole local scale with (-1, 1, 1), so any
                    // earlier scale on the spawned effect is replaced.
                    if (flipped)
                    {
                        effect.transform.localScale = new Vector3(-1, 1, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Loads all required effect ids.
        /// </summary>
        /// <returns>
        /// The effect ids.
        /// </returns>
        private List<Happy.EffectSystem.EffectId> LoadUsedEffectIds()
        {
            var effectIds = new List<Happy.EffectSystem.EffectId>();

            foreach (var ids in this.EffectsAtLocation.Values)
            {
                foreach (var id in ids)
                {
                    // The linear Contains check keeps first-seen order; two exhausts sharing one
                    // list give a single id.
                    if (!effectIds.Contains(id))
                        effectIds.Add(id);
                }
            }

            return effectIds;
        }

        /// <summary>
        /// Returns the effects for locations mapping for this power up.
        /// </summary>
        /// <returns>
        /// The effects for locations mapping for this power up.
        /// </returns>
        protected virtual Dictionary<EffectLocationRig.EffectLocation, List<Happy.EffectSystem.EffectId>> GetEffectsOnLocations()
        {
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<Happy.EffectSystem.EffectId>>();

            var exhaustOneEffect = new List<Happy.EffectSystem.EffectId> { Happy.EffectSystem.EffectId.CR_FX_Pfx_BoostLoop_Exhaust_Small };

            map.Add(EffectLocationRig.EffectLocation.Exhaust1, exhaustOneEffect);
            map.Add(EffectLocationRig.EffectLocation.Exhaust2, exhaustOneEffect);

            return map;
        }

        /// <summary>
        /// Deactivate and discard this instance.
        /// </summary>
        /// <param name="view">The view.</param>
        public virtual void Deactivate(CarView view)
        {
            // A Deactivate without a matching LoadEffects is logged and ignored, so the count
            // never goes below zero.
            if (this.ReferenceCounter == 0)
            {
                Happy.Feedback_.Feedback.Error(LOG_TAG, "Try to deactivate not started View");
                return;
            }

            this.ReferenceCounter--;

            if (this.ReferenceCounter == 0)
            {
                // Builds a fresh map rather than the cached one. Stops are matched to spawns by id
                // string and location, so overrides must return the same mapping every time.
                var map = this.GetEffectsOnLocations();
                foreach (var pair in map)
                {
                    var loc = pair.Key;
                    var ids = pair.Value;
                    foreach (var id in ids)
                    {
                        view.EffectLocationRig.StopEffectAtLocation(id.ToString(), loc);
                    }
                }

                this.StopSoundEffects();
            }
        }

        public virtual void StartSoundEffects(CarView view)
        {
        }

        /// <summary>
        /// Only the first call creates the loop object; later calls restart that same object with
        /// Stop(0) then Play and ignore audioItem and viewTransform.
        /// </summary>
        protected virtual void StartLoopSound(AudioItems audioItem, Transform viewTransform = null)
        {
            if (this.LoopSound == null)
            {
                this.LoopSound = this.AudioController.Play(audioItem, viewTransform);
            }
            else
            {
                this.LoopSound.Stop(0);
                this.LoopSound.Play();
            }
        }

        protected virtual void StopSoundEffects()
        {
            // The loop object is kept, not cleared, so the next StartLoopSound restarts it.
            if (this.LoopSound != null)
            {
                this.LoopSound.Stop(0.4f);
            }
        }
    }
}
