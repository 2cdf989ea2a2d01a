/*
 * Power-up that also holds an asset provider and hands it to ArmadildoView with its id and audio
 * controller, so the view can load its effect asset; the rest goes to PowerUpBase.
 */
using System.Collections.Generic;
using Crashers.Messages;
using Happy.AudioSystem;
using Happy.Messages;
using Happy.EffectSystem;
using Happy.Feedback_;

namespace Crashers.PowerUps {
    public class Armadildo : PowerUpBase {

        private IAssetProvider AssetProvider;

        public Armadildo(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, 
            IHappyMessengerHub messageHub, IAudioController audioController, 
            IAssetProvider assetProvider) : base(powerUpInfo, powerUpEffects, messageHub, audioController) 
        {
            AssetProvider = assetProvider;
        }
        
        public override IPowerupView CreateView()
        {
            return new ArmadildoView(Id, AudioController, AssetProvider);
        }
    }
}
