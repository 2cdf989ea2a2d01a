/*
 * Power-up whose only own logic is creating an AfterBurnerView from its id and audio controller;
 * the rest is passed to PowerUpBase.
 */
using System.Collections.Generic;
using Happy.AudioSystem;
using Happy.Messages;

namespace Crashers.PowerUps {
    public class AfterBurner : PowerUpBase 
    {
        public AfterBurner(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
        }

        public override IPowerupView CreateView()
        {
			return new AfterBurnerView(Id, AudioController);
        }
    }
}
