/*
 * Arena overview step with no assets or subscriptions of its own. Every lifecycle method is empty
 * except EnterComplete, which publishes an ArenaOverviewStateEnteredMessage. The loading step
 * moves here once ladder data is available.
 */
namespace Crashers.GameStates.Menu
{
    using Foundation;
    using Happy.Messages;

    public class ArenaOverviewState : IGameState<ArenaStateId>
    {
        private const string LOADER_ID = "State://Menu/Arena/ArenaOverviewState";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;
        private IPopupSystem PopupSystem;

        public ArenaOverviewState(UserAccount userAccount, IPopupSystem popupSystem, IHappyMessengerHub messengerHub)
        {
            this.UserAccount = userAccount;
            this.PopupSystem = popupSystem;
            this.MessengerHub = messengerHub;
        }

        public ArenaStateId Id
        {
            get { return ArenaStateId.Overview; }
        }

        public string LoaderId
        {
            get { return LOADER_ID; }
        }

        public string ForcedScreenOrderId { get; private set; }

        public Task
        Load()
        {
            return Task.EmptyTask;
        }

        public Task
        Enter(ArenaStateId oldStateId)
        {
            return Task.EmptyTask;
        }

        public void
        EnterComplete()
        {
            // Sent only after entry completes, and unlike the hideout screens' messages it carries
            // no loader id.
            MessengerHub.Publish(new ArenaOverviewStateEnteredMessage(this));
        }

        public Task Leave()
        {
            return Task.EmptyTask;
        }

        public void Exit()
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }
    }
}
