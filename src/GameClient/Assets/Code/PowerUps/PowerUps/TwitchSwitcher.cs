/*
 * Twitch switcher power up whose only own behaviour is creating a TwitchSwitcherView with its id
 * and audio controller.
 */
using Happy.Messages;

namespace Crashers.PowerUps
{
    public class TwitchSwitcher : PowerUpBase
    {
        public TwitchSwitcher(PowerUpInfo powerUpInfo, System.Collections.Generic.List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController)
		: base (powerUpInfo, powerUpEffects, messageHub, audioController)
		{
		}

        public override IPowerupView CreateView()
        {
            // Builds a fresh view for each call.
            return new TwitchSwitcherView(this.Id, this.AudioController);
        }


    }
}
