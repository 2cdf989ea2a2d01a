using Happy.Messages;

namespace Crashers
{
	/**
	 * CarPornState shortly shows the car when the car spawns on the track. The scene is exited via a message,
	 * which is triggered by a Skip Button click.
	 */
	public class TrackControllerCarPornStrategy : ITrackControllerStrategy
	{
		IHappyMessengerHub MessageHub;
		HappyMessageSubscriptionToken FinishedCarPornSubscriptionToken;

		public TrackControllerCarPornStrategy (IHappyMessengerHub messageHub)
		{
			MessageHub = messageHub;
		}
		
		public RaceStateId Id { get { return RaceStateId.CarPorn; } } 
			
		public void Activate ()
		{
			// The token is only valid until Deactivate. Activating twice without Deactivate loses
			// the first subscription.
			FinishedCarPornSubscriptionToken = MessageHub.Subscribe<FinishCarPornMessage> (ChangeToNextState);
		}
		
		private void ChangeToNextState (FinishCarPornMessage message)
		{
			// This publishes a state request. The subscription stays active until Deactivate.
			MessageHub.Publish<GotoGSMState<RaceStateId>> (new GotoGSMState<RaceStateId> (this, RaceStateId.CountDown));
		}
		
		public void Update (float deltaTime)
		{
		}
		
		public void Deactivate ()
		{
			MessageHub.Unsubscribe<FinishCarPornMessage>(FinishedCarPornSubscriptionToken);
			FinishedCarPornSubscriptionToken = null;
		}
	}
}
