/*
 * Registers the core application services in the container. ToSingle keeps one instance per
 * concrete type, so TimeProvider, BalanceDataProvider, UISystem, UpdateManager, KeyInputSystem and
 * UI_TimerHandler are each shared across all the contracts they are bound under. Binding a type as
 * ITickable, IFixedTickable or IDisposable lets Zenject call its Tick, FixedTick or Dispose during
 * the container's lifetime.
 */
using UnityEngine;

using System;
using Zenject;
using System.Linq;
using Happy.Messages;
using Happy.Utils;
using Happy.EffectSystem;
using Random = Happy.Random;
using Localization = Happy.Localization;
using Happy.Feedback_;
using Happy.EditorUtils;
using Happy.Facebook;
using Crashers;
using Crashers.Installers.Systems;
using Facebook.Unity;

namespace Crashers.Installers.Systems
{
    public class EssentialSystemsInstaller : Installer
    {
        public override void InstallBindings()
        {
            Container.Bind<ITimeProvider>().ToSingle<TimeProvider>();
            // The same TimeProvider is also ticked every frame.
            Container.Bind<ITickable>().ToSingle<TimeProvider>();
            Container.Bind<IHappyMessengerHub>().ToSingle<HappyMessengerHub>();
            Container.Bind<IBalanceDataProvider>().ToSingle<BalanceDataProvider>();
            // Listed as IDisposable so that Dispose is called when the context shuts down.
            Container.Bind<IDisposable>().ToSingle<BalanceDataProvider>();
            Container.Bind<DynamicGameObjectFactory>().ToSingle();
            // Transient: every injection gets a new GameSparksUtil.
            Container.Bind<GameSparksUtil>().ToTransient();
            Container.Bind<FacebookService>().ToSingle();
            Container.Bind<IUISystem>().ToSingle<UISystem>();
            Container.Bind<IDisposable>().ToSingle<UISystem>();
            Container.Bind<IPopupSystem>().ToSingle<PopupSystem>();
            // UpdateManager is ticked in both Update and FixedUpdate, and is also injectable
            // through its own interface.
            Container.Bind<ITickable>().ToSingle<UpdateManager>();
            Container.Bind<IFixedTickable>().ToSingle<UpdateManager>();
            Container.Bind<IUpdateManager>().ToSingle<UpdateManager>();
            Container.Bind<ILoadingScreenFactory>().ToSingle<LoadingScreenFactory>();
            // The unlock system is generic over its id type; here it is keyed by UnlockId.
            Container.Bind<IUnlockSystem<UnlockId>>().ToSingle<UnlockSystem<UnlockId>>();
            Container.Bind<KeyInputSystem>().ToSingle();
            Container.Bind<ITickable>().ToSingle<KeyInputSystem>();
            Container.Bind<IEffectProvider>().ToSingle<EffectProvider>();
            Container.Bind<Localization.ILocalizationService>().ToSingle<Localization.HappyCSVLocalizationService>();
            // Random refers to Happy.Random through the using alias above.
            Container.Bind<Random.IRandomNumberGenerator>().ToSingle<Random.RandomNumberGenerator>();
            Container.Bind<Random.IRandomPoolFactory>().ToSingle<Random.RandomPoolFactory>();
            Container.Bind<PopupSystemUtils>().ToSingle();
            Container.Bind<Localization.ILocaTagStorage>().ToSingle<Localization.LocaTagStorage>();
            Container.Bind<NotificationUtils>().ToSingle();
            Container.Bind<LocalAssetBundleManager>().ToSingle();
            Container.Bind<TimedOfferDataContainer>().ToSingle<TimedOfferDataContainer>();
            Container.Bind<UI_TimerHandler>().ToSingle<UI_TimerHandler>();
            Container.Bind<ITickable>().ToSingle<UI_TimerHandler>();
        }

    }
}
