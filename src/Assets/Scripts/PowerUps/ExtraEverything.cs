/*
 * Power-up with no overrides: its data and effect handling come from PowerUpBase, and CreateView
 * yields the default view with all flags false.
 */
using System.Collections.Generic;
using UnityEngine;
using Foundation;

using Happy.Messages;
using Crashers;

namespace Crashers.PowerUps
{
    public class ExtraEverything : PowerUpBase
    {
        public ExtraEverything(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
        }
    }
}
