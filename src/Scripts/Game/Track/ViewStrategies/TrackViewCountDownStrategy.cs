/*
 * While the countdown runs, listens for the steam launcher event and starts the player car's boost
 * only on a Perfect timing; Missed and Good are logged but do nothing else. Activation plays the
 * skip music when the intro was skipped, and Deactivate removes the handler that Activate added.
 */
using Happy.Feedback_;

namespace Crashers
{
    public class TrackViewCountDownStrategy : ITrackViewStrategy
    {
        private const string LOG_TAG = "TrackViewCountDownStrategy";
        private TrackModel TrackModel;
        private IAudioController AudioController;

        public TrackViewCountDownStrategy(TrackModel trackModel, IAudioController audioController)
        {
            TrackModel = trackModel;
            AudioController = audioController;
        }

        public RaceStateId Id
        {
            get { return RaceStateId.CountDown; }
        }

        public void Activate()
        {
            ConnectEvents();
            // Set by the intro strategy's skip handler; without a skip, no music is started here.
            if (TrackModel.CarPornWasSkipped)
            {
                AudioController.PlayMusic("Crashers_IntroSkip_UI_MindlessLifeSiphon");
            }
        }

        private void ConnectEvents()
        {
            TrackModel.OnSteamLauncherLaunched += LaunchSteamLauncher;
        }

        private void DisconnectEvents()
        {
            TrackModel.OnSteamLauncherLaunched -= LaunchSteamLauncher;
        }

        private void LaunchSteamLauncher(SteamLauncherTiming timing)
        {
            Feedback.Log(LOG_TAG, "SteamLauncher timing: "+timing.ToString());
            // Every timing other than Perfect passes through without effect.
            switch (timing)
            {
                case SteamLauncherTiming.Missed:
                    break;
                case SteamLauncherTiming.Good:
                    break;
                case SteamLauncherTiming.Perfect:
                    TrackModel.PlayerCar.View.StartBoost();
                    break;
            }
        }

        public void Deactivate()
        {
            DisconnectEvents();
        }

        public void Update(float deltaTime)
        {
        }
    }
}
