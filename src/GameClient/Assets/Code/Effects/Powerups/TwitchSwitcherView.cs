/*
 * Supplies the twitch switcher powerup's visuals and sound: one effect at the engine location and
 * a one-shot sound when activated.
 */
namespace Crashers
{
    using Happy.EffectSystem;
    using System.Collections.Generic;
    using Happy;

    public class TwitchSwitcherView : PowerupView
	{
        /// <summary>
        /// Flags the view as a shift powerup, like TeleportView.
        /// </summary>
        public TwitchSwitcherView(string id, IAudioController audioController) : base(id, audioController, false, true, false)
		{
		}

        /// <summary>
        /// Gets the provided effect location.
        /// </summary>
        /// <returns>The list of effects on a location.</returns>
        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            var effects = new List<EffectId>();
            effects.Add(EffectId.CR_FX_Pfx_Ped_TwitchSwitcher);
			map.Add(EffectLocationRig.EffectLocation.Engine, effects);
			return map;
		}

        public override void StartSoundEffects(CarView view)
        {
            // Played without keeping the returned object, so deactivation has no sound to stop for
            // this view.
            this.AudioController.Play(AudioItems.PU_Twitchshifter);
        }
    }
}
