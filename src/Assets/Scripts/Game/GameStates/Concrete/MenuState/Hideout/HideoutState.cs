/*
 * Parent hideout state that owns a nested hideout state machine and the 3D car presentation its
 * screens share. Load fetches the garage UI, instantiates the car presentation prefab, wraps its
 * view in a new HideoutCar and binds both into the container. Enter uses that HideoutCar, so Load
 * must finish first. Leave re-enables the clear camera and waits for the presentation transition
 * before calling the base Leave. Exit removes the bindings and releases everything Load created.
 */
namespace Crashers.GameStates.Menu
{
    using System.Collections;
    using System.Collections.Generic;
    using Foundation;
    using Happy.Messages;
    using UnityEngine;
    using Zenject;

    internal class HideoutState : GameStateWithNestedGSM<MenuStateId, HideoutStateId>
    {
        private const string LOADER_ID = "State://Menu/Hideout";
        private IAssetProvider AssetProvider;
        private CarPresentationView CarPresentationView;
        private DiContainer Container;
        private HideoutCar HideoutCar;
        private GameObject HideoutViewAssetRoot;
        private UserAccount UserAccount;
        private ICameraManager CameraManager;

        public HideoutState(IGameStateMachine<HideoutStateId> hideoutGSM,
                            IAssetProvider assetProvider,
                            DiContainer container,
                            UserAccount userAccount,
                            IHappyMessengerHub messageHub,
                            ICameraManager cameraManager)
            : base(MenuStateId.Hideout, LOADER_ID, hideoutGSM)
        {
            AssetProvider = assetProvider;
            UserAccount = userAccount;
            Container = container;
            CameraManager = cameraManager;
        }

        public override Task
        Load()
        {
            return Task.StartCoroutineAsTask(Co_Load(), string.Empty);
        }

        private IEnumerator Co_Load()
        {
            List<string> assetList = new List<string>
            {
                "UI_Garage",
            };

            yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID);            

            GetHideoutEnvironment();
            HideoutCar = new HideoutCar(CarPresentationView);
            // Instance bindings let later container instantiations receive this same view and
            // HideoutCar. Exit unbinds them.
            Container.Bind<CarPresentationView>().ToInstance(CarPresentationView);
            Container.Bind<HideoutCar>().ToInstance(HideoutCar);
        }        

        private void GetHideoutEnvironment()
        {
            GameObject hideoutViewAssetRoot = AssetProvider.Instantiate("CarPresentation3d", GetType());
            HideoutViewAssetRoot = hideoutViewAssetRoot;
            CarPresentationView = hideoutViewAssetRoot.GetComponent<CarPresentationView>();
        }

        public override Task
        Enter(MenuStateId oldStateId)
        {            
            CameraManager.DeactivateClearCamera();
            // Resets the displayed car to the account's current car on every entry into the
            // hideout.
            HideoutCar.ActiveConfig = UserAccount.CurrentCar;
            return Task.EmptyTask;
        }

        /// <summary>
        /// Waits on Co_WaitForTransition, first through a started task and then directly. Only
        /// after both waits does base Leave run.
        /// </summary>
        public IEnumerator Co_Leave()
        {
            Task task = Task.StartCoroutineAsTask(CarPresentationView.Co_WaitForTransition(), "Wait For Transition");

            yield return task.WaitInCoroutine();
            yield return CarPresentationView.Co_WaitForTransition();
            yield return base.Leave().WaitInCoroutine();
        }

        public override Task
        Leave()
        {
            CameraManager.ActivateClearCamera();
            

            Task task = Task.StartCoroutineAsTask(Co_Leave(), "Wait For Transition and leave");
            return task;
        }

        public override void
        Exit()
        {
            Container.Unbind<HideoutCar>();
            Container.Unbind<CarPresentationView>();
            HideoutCar = null;

            // Released with the same GetType() owner that was passed to Instantiate. The loader's
            // assets are unloaded next, then Resources.UnloadUnusedAssets frees anything no longer
            // referenced, and base.Exit runs last.
            AssetProvider.Release(HideoutViewAssetRoot, GetType());
            AssetProvider.UnloadByLoaderId(LOADER_ID);
            Resources.UnloadUnusedAssets();

            base.Exit();            
        }
    }
}
