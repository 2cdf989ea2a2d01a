/*
 * Builds and drives one race track. Setup creates the track model with its balance data and
 * instantiates the track asset. It copies the start poses, centre, crash trigger position and
 * effect offset from the view into the model. It then sets up the controller and the view and
 * fills in the dynamic crash values for the player's weight class. As an IFixedTickable it
 * forwards each fixed tick to the controller, so Setup must run before ticking starts. CleanUp
 * releases the asset and drops the controller and the model.
 */
using UnityEngine;
using Happy.Events;
using Zenject;

namespace Crashers.TrackSystem
{
    public class Track : IFixedTickable
    {
        #region fields pr ++++++++++++++++++
        public TrackModel Model;

        public TrackView View;

        public TrackController Controller;

        private IDevSettings DevSettings;

        private IBalanceDataProvider BalanceDataProvider;

        private TrackController.Factory TrackControllerFactory;

        private IAssetProvider AssetProvider;

        private TrackModel.Factory TrackModelFactory;

        private GameObject Asset;
        #endregion -----------------------

        #region contructor ppr ++++++++++++++++++
        public Track (string trackId,
                        IDevSettings devSettings,
                        TrackController.Factory trackControllerFactory,
                        TrackModel.Factory trackModelFactory,
                        IAssetProvider assetProvider,
                        IBalanceDataProvider balanceDataProvider)
        {
            DevSettings = devSettings;
            TrackControllerFactory = trackControllerFactory;
            TrackModelFactory = trackModelFactory;
            CurrentTrackId = trackId;
            AssetProvider = assetProvider;
            BalanceDataProvider = balanceDataProvider;
        }
        #endregion ------------------

        #region properties pr ++++++++++++++++
        public string CurrentTrackId { get; private set; }
        #endregion ---------------------

        #region public methods ppr +++++++++++++++++

        public void FixedTick ()
        {
            // Throws if called before Setup or after CleanUp, since Controller is null then.
            Controller.Update ();
        }

        public void Setup ()
        {
            // The view must exist before the Set calls, which read its transforms, and all of
            // these values are copied before the controller and the view are set up with the
            // model.
            Model = CreateTrackModel ();
            View = CreateView ();
            SetStartPositions ();
            SetStartRotations ();
            SetTrackCenter ();
            SetTriggerCrashStatePos ();
            SetCarPornFXOffset ();
            Controller = CreateTrackController ();
            Controller.Setup ();
            View.Setup (Model);
            // Needs Model.PlayerCar to be set, since it reads the player car's weight class.
            SetupDynamicCrashValues ();
        }

        private void SetupDynamicCrashValues ()
        {
            WeightClass weightClass = Model.PlayerCar.Model.WeightClass;
            // The weight class's ToString name is the lookup key into the balance data.
            WeightclassBalanceData weightclassData = BalanceDataProvider.WeightclassBalanceData[weightClass.ToString ()];

            Model.SetupDynamicCrashValues (weightClass, weightclassData);
        }

        public void CleanUp ()
        {
            // The asset is released before the view unloads its assets; View itself is not
            // cleared.
            DestroyView ();
            Controller.Dispose ();
            Controller = null;
            Model = null;
        }

        private TrackModel CreateTrackModel ()
        {
            TrackModel trackModel = TrackModelFactory.Create ();
            trackModel.ActionMomentHandlerModel.GearShiftConfig = BalanceDataProvider.GearShiftBalanceData;
            trackModel.SteamLauncherBalanceData = BalanceDataProvider.SteamLauncherBalanceData;
            return trackModel;
        }

        private TrackController CreateTrackController ()
        {
            TrackController trackController = TrackControllerFactory.Create (Model);
            return trackController;
        }

        private TrackView CreateView ()
        {
            // The view is the first TrackView found in the instantiated asset's hierarchy; Unity
            // returns null if there is none.
            Asset = AssetProvider.Instantiate (DevSettings.TrackAssetId, GetType ());

            TrackView view = Asset.GetComponentInChildren<TrackView> ();
            return view;
        }

        private void DestroyView ()
        {
            AssetProvider.Release (Asset, GetType ());
            Asset = null;

            if (View != null)
            {
                View.UnloadAssets ();
            }
        }

        private void SetStartPositions ()
        {
            Model.PlayerStartPos = View.PlayerStartPos.position;
            Model.EnemyStartPos = View.EnemyStartPos.position;
        }

        private void SetStartRotations ()
        {
            Model.PlayerStartRotation = View.PlayerStartPos.rotation;
            Model.EnemyStartRotation = View.EnemyStartPos.rotation;
        }

        private void SetTrackCenter ()
        {
            Model.TrackCenter = View.transform.position;
        }

        private void SetCarPornFXOffset ()
        {
            Model.CarPornFXOffset = View.CarPornFXOffset;
        }

        private void SetTriggerCrashStatePos ()
        {
            Model.TriggerCrashStatePos = View.TriggerCrashStatePos.position;
        }
        #endregion ------------------------------

        #region sub-classes +++++++++++++++++++++
        /// <summary>
        /// Zenject factory whose string argument becomes trackId; the container supplies the other
        /// constructor arguments.
        /// </summary>
        public class Factory : Factory<string, Track>
        {
            public override Track Create (string trackId)
            {
                return base.Create (trackId);
            }
        }
        #endregion +++++++++++++++++++++++++++
    }
}
