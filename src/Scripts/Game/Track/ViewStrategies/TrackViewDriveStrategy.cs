/*
 * Shows action moments along the track while driving, but only while the dev setting for visible
 * action moments is on. Activate subscribes to the handler model's creation and removal events,
 * then places every moment that is already active and starts the race music. A created moment is
 * positioned at its spawn point and then shown or hidden. A removed one has its timing logged and
 * its game object released, and the next moment is shown unless it is empty. Deactivate removes
 * both handlers.
 */
using Happy.Feedback_;
using UnityEngine;

namespace Crashers
{
    public class TrackViewDriveStrategy : ITrackViewStrategy
    {
        private const string ACTION_MOMENT_ASSET_ID = "ActionMoment";
        private const string LOG_TAG = "TrackViewDriveStrategy";

        private TrackModel TrackModel;
        private ActionMomentHandlerModel ActionMomentHandlerModel;

        private IAssetProvider AssetProvider;
        private IDevSettings DevSettings;
        private IAudioController AudioController;

        public TrackViewDriveStrategy(TrackModel trackModel, IAssetProvider assetProvider, IDevSettings devSettings, IAudioController audioController)
        {
            TrackModel = trackModel;
            // Taken from the track model once, so this strategy keeps using the handler that
            // existed at construction.
            ActionMomentHandlerModel = TrackModel.ActionMomentHandlerModel;
            AssetProvider = assetProvider;
            DevSettings = devSettings;
            AudioController = audioController;
        }

        public RaceStateId Id
        {
            get { return RaceStateId.Drive; }
        }

        public void Activate()
        {
            // Moments that already exist are placed by the loop below; moments created later reach
            // CreateActionMomentGameObject through the event.
            ConnectEvent();
            PlaceActionMomentsOnTrack();
            AudioController.PlayMusic("Crashers_Race_RevengeOfTheTitanic");
        }

        private void PlaceActionMomentsOnTrack()
        {
            foreach (var actionMoment in ActionMomentHandlerModel.GetAllActiveActionMoments())
            {
                CreateActionMomentGameObject(actionMoment);
            }
        }

        private void ConnectEvent()
        {
            ActionMomentHandlerModel.OnActionMomentCreated += CreateActionMomentGameObject;
            ActionMomentHandlerModel.OnActionMomentRemoved += UpdateGearShiftMomentVisibility;
        }

        private void DiscconectEvents()
        {
            ActionMomentHandlerModel.OnActionMomentCreated -= CreateActionMomentGameObject;
            ActionMomentHandlerModel.OnActionMomentRemoved -= UpdateGearShiftMomentVisibility;
        }

        private void CreateActionMomentGameObject(ActionMoment actionMoment)
        {
            if (!DevSettings.ActionMomentsVisible)
            {
                return;
            }
            var env = actionMoment.ActionMomentGameObject;
            // Includes inactive children; only the first ActionMomentText found is set up with the
            // track model.
            var texts = env.GetComponentsInChildren<ActionMomentText>(true);
            if(texts.Length > 0)
            {
                texts[0].Setup(TrackModel);
            }
            env.transform.position = actionMoment.SpawnPosition;

            // ShowActionMoment checks the setting again because the removal handler also calls it.
            if (actionMoment.IsVisible)
            {
                ShowActionMoment(actionMoment);
            }
            else
            {
                actionMoment.Hide();
            }
        }

        private void ShowActionMoment(ActionMoment actionMoment)
        {
            if (DevSettings.ActionMomentsVisible)
            {
                actionMoment.Show();
            }
        }

        private void UpdateGearShiftMomentVisibility(ActionMoment removedActionMoment, ActionMoment nextActionMoment)
        {
            LogTiming(removedActionMoment);

           // The release is skipped when the removed moment has no game object; the release is
           // keyed by this strategy's type.
           if(removedActionMoment.ActionMomentGameObject != null)
           {
                AssetProvider.Release(removedActionMoment.ActionMomentGameObject, GetType());
            }

            // An empty next moment means nothing is shown after the removal.
            if (!nextActionMoment.IsEmpty)
            {
                ShowActionMoment(nextActionMoment);
            }
        }

        private void LogTiming(ActionMoment removedActionMoment)
        {
            if(!DevSettings.ActionMomentsVisible)
            {
                return;
            }
            // Only logs; nothing else here depends on the achieved timing.
            switch (removedActionMoment.AchievedTiming)
            {
                case GearShiftTiming.Perfect:
                    Feedback.Log(LOG_TAG, "AM_: Puuuurffect!");
                    break;
                case GearShiftTiming.Good:
                    Feedback.Log(LOG_TAG, "AM_: Good!");
                    break;
                case GearShiftTiming.Early:
                    Feedback.Log(LOG_TAG, "AM_: Missed (Early)!");
                    break;
                case GearShiftTiming.Late:
                    Feedback.Log(LOG_TAG, "AM_: Missed (Late)!");
                    break;
                case GearShiftTiming.None:
                    Feedback.Log(LOG_TAG, "AM_: None");
                    break;
            }
        }

        public void Deactivate()
        {
            DiscconectEvents();
        }

        public void Update(float deltaTime)
        {
        }
    }
}
