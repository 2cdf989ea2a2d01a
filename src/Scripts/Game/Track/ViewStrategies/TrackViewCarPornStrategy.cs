/*
 * Plays the pre-race introduction: the enemy car's intro animation runs first, the player's starts
 * when it completes, and a FinishCarPornMessage is published when the player's ends. Activate also
 * starts the audience sound and music, places both cars' asset roots at their model poses and
 * subscribes to SkipCarPornMessage. A skip unsubscribes, aborts both animations, flags the model
 * so the countdown strategy plays its skip music, and switches to the player's intro camera.
 */
using UnityEngine;
using Happy.Messages;
using Happy.Journey.GameRound.RoundRunData.Data;
using System;

namespace Crashers
{
    public class TrackViewCarPornStrategy : ITrackViewStrategy
    {
        private const string CAR_PORN_PLAYER_ANIM_ID = "Intro";
        private const string CAR_PORN_ENEMY_ANIM_ID = "IntroOpponent";
        private const string FX_FOG_ASSET_ID = "FX_CarPornFog";

        private IHappyMessengerHub MessageHub;
        private HappyMessageSubscriptionToken SkipCarPornSubscriptionToken;

        private TrackModel TrackModel;

        private GameObject PlayerCarPornFog;
        private GameObject EnemyCarFog;

        private ICameraManager CameraManager;

        private IAudioController AudioController;
        private CarProvider CarProvider;

        public TrackViewCarPornStrategy(TrackModel trackModel, IHappyMessengerHub messageHub, IAssetProvider assetProvider, ICameraManager camManager, IAudioController audioController, CarProvider carProvider)
        {
            MessageHub = messageHub;
            TrackModel = trackModel;
            CameraManager = camManager;
            AudioController = audioController;
            CarProvider = carProvider;
        }

        public RaceStateId Id
        {
            get { return RaceStateId.CarPorn; }
        }

        public void Activate()
        {
            // Each task is started explicitly: the enemy one at the end of this method, the player
            // one from the enemy task's continuation.
            Foundation.Task enemyPorn = TrackModel.EnemyCar.PlayCarPornAnimation(CAR_PORN_ENEMY_ANIM_ID);
            Foundation.Task playerPorn = TrackModel.PlayerCar.PlayCarPornAnimation(CAR_PORN_PLAYER_ANIM_ID);

            enemyPorn.ContinueWith(delegate(Foundation.Task task)
            {
                playerPorn.Start();
            });

            playerPorn.ContinueWith(delegate(Foundation.Task task)
            {
                MessageHub.Publish(new FinishCarPornMessage(this));
            });
            AudioController.Play("Intro_Audience");

            // Both cars are placed at their model poses before the enemy animation starts.
            var enemyCarModel = TrackModel.EnemyCar.Model;
            SetPositionAndRotationOfCarRole(CarProvider.CarRole.Enemy, enemyCarModel.Position, enemyCarModel.Rotation);

            var playerCarModel = TrackModel.PlayerCar.Model;
            SetPositionAndRotationOfCarRole(CarProvider.CarRole.Player, playerCarModel.Position, playerCarModel.Rotation);

            enemyPorn.Start();

            AudioController.PlayMusic("Crashers_Intro_1_Headkick");

            // The token is kept so Deactivate can unsubscribe; it is taken last, after the enemy
            // animation has started.
            SkipCarPornSubscriptionToken = MessageHub.Subscribe<SkipCarPornMessage>(SkipCarPorn);
        }

        private void SetPositionAndRotationOfCarRole(CarProvider.CarRole carRole, Vector3 newPos, Quaternion newRotation)
        {
            var carGO = CarProvider.GetAssetRootOfCar(carRole);
            carGO.transform.position = newPos;
            carGO.transform.rotation = newRotation;
        }

        private void SkipCarPorn(SkipCarPornMessage message)
        {
            // Ignored when either car lacks an animation controller, so nothing is aborted,
            // flagged or switched.
            if (TrackModel.PlayerCar.AnimationController == null || TrackModel.EnemyCar.AnimationController == null)
            {
                return;
            }

            Deactivate();
            TrackModel.PlayerCar.AbortCarPornAnimation(CAR_PORN_PLAYER_ANIM_ID);
            TrackModel.EnemyCar.AbortCarPornAnimation(CAR_PORN_ENEMY_ANIM_ID);

            // Read by the countdown strategy to decide whether to play the skip music.
            TrackModel.CarPornWasSkipped = true;

            CameraManager.SetActiveCameraRole(CameraRole.CarPornPlayer);
            TrackModel.PlayerCar.View.CarPornCamera.transform.parent.gameObject.SetActive(true);
        }

        public void Update(float deltaTime)
        {
        }

        public void Deactivate()
        {
            // Guards against Deactivate running before Activate has subscribed.
            if (MessageHub != null && SkipCarPornSubscriptionToken != null)
            {
                MessageHub.Unsubscribe<SkipCarPornMessage>(SkipCarPornSubscriptionToken);
            }
        }
    }
}
