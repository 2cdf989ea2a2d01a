/*
 * Runs the race countdown and the steam launcher start as one state of the track controller.
 * Activate creates a fresh SteamLauncherHandler and subscribes to press and release messages, and
 * both messages are forwarded to that handler. The first press starts the light timer, either at
 * once or after a coroutine delay. Update then counts each light down and, after the last one,
 * launches, publishes the result and switches to the Drive state. Deactivate unsubscribes and
 * plays the finish sound.
 */
using System.Collections;
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	/**
	 * The countdown state starts the countdown and launches the steam launcher
	 * ("It's Huuuge") once the last light is off.
	 */
	public class TrackControllerCountDownStrategy : ITrackControllerStrategy
	{
		private TrackModel TrackModel;
		private ICarModel_Writeable PlayerCarModel;
		private IHappyMessengerHub MessageHub;
		private HappyMessageSubscriptionToken SteamLauncherPressedSubscriptionToken;
		private HappyMessageSubscriptionToken SteamLauncherReleasedSubscriptionToken;
		private IEveryplayHandler EveryplayHandler;

		private SteamLauncherHandler.Factory SteamLauncherHandlerFactory;
		private SteamLauncherHandler SteamLauncherHandler;

		/// <summary>
		/// Activate resets all three flags. StartCountDown gates the timer in Update,
		/// StartSteamLauncher records that the first press was seen, and SteamLauncherLaunched
		/// keeps the launch from repeating.
		/// </summary>
		private bool StartCountDown;
		private bool StartSteamLauncher;
		private bool SteamLauncherLaunched;
		
		public TrackControllerCountDownStrategy (	TrackModel trackModel, 
		                                          	ICarModel_Writeable playerCarModel,
		                                          	SteamLauncherHandler.Factory steamLancherHandlerFactory,
		                                          	IHappyMessengerHub messageHub,
		                                          	IAssetProvider assetProvider,
		                                         	IEveryplayHandler everyplayHandler)
		{
			TrackModel = trackModel;
			PlayerCarModel = playerCarModel;
			SteamLauncherHandlerFactory = steamLancherHandlerFactory;
			MessageHub = messageHub;
			EveryplayHandler = everyplayHandler;
		}
		
		public RaceStateId Id { get { return RaceStateId.CountDown; } } 
			
		public void Activate ()
		{
			// The handler is created anew on each activation, so Update and both message callbacks
			// rely on Activate having run first.
			SteamLauncherHandler = SteamLauncherHandlerFactory.Create(TrackModel, PlayerCarModel);
			SteamLauncherPressedSubscriptionToken = MessageHub.Subscribe<SteamLauncherPressedMessage> (PressSteamLauncher);
			SteamLauncherReleasedSubscriptionToken = MessageHub.Subscribe<SteamLauncherReleasedMessage> (ReleaseSteamLauncher);
			StartCountDown = false;
			StartSteamLauncher = false;
			SteamLauncherLaunched = false;
			
			// Special cases in one class, I know..
			if (!TrackModel.SwitchFirstTrafficLightOnCountDownStart)
			{
				// Loads the first light's duration here unless
				// SwitchFirstTrafficLightOnCountDownStart is set.
				TrackModel.CountDown = TrackModel.InitalCountDownForEachLight[TrackModel.CurrentLightCountdownIndex];
			}
		}
		
		private void PressSteamLauncher (SteamLauncherPressedMessage message)
		{
			// Only the first press starts the countdown. Later presses skip this block but still
			// reach the handler below.
			if (!StartSteamLauncher)
			{
				StartSteamLauncher = true;

				if (message.CountDownDelay > 0)
				{
					// While the delay runs, Update keeps driving the launcher, but the timer stays
					// frozen until ActivateCountDown sets StartCountDown.
					Foundation.Task.StartCoroutineAsTask(Co_DelayCountDown(message.CountDownDelay));
				}
				else
				{
					ActivateCountDown();
				}
			}
			
			SteamLauncherHandler.PressSteamLauncher();
		}
		
		private IEnumerator Co_DelayCountDown(float timeInSeconds)
		{
			yield return new WaitForSeconds(timeInSeconds);
			
			ActivateCountDown();
		}

		private void ActivateCountDown()
		{
			EveryplayHandler.StartRecording();
			StartCountDown = true;
		}
		
		private void ReleaseSteamLauncher (SteamLauncherReleasedMessage message)
		{
			SteamLauncherHandler.ReleaseSteamLauncher();
		}



		public void Update (float deltaTime)
		{
			// Runs every frame from activation on, even before the countdown starts, so the
			// launcher value drives wheel overdrive and engine RPM.
			PlayerCarModel.CurrentWheelOverdriveMultiplicator = TrackModel.SteamLauncherValue;
			PlayerCarModel.EngineRPM = TrackModel.SteamLauncherValue;
			
			SteamLauncherHandler.Update(deltaTime);
			
			// make sure the countdown doesn't run before the initial "press steamlauncher"-button is pressed
			if(!StartCountDown)
			{
				return;
			}
			
			TrackModel.CountDown -= deltaTime;
			PlayerCarModel.OverdriveEfficiency = TrackModel.SteamLauncherTiming;

			if (TrackModel.CountDown <= 0)
			{
				// While the index is below the array length, reaching zero moves on to the next
				// light. Once the index reaches the length, the next zero launches.
				if (TrackModel.CurrentLightCountdownIndex < TrackModel.InitalCountDownForEachLight.Length)
				{
					TrackModel.SetNextCountDown();
				}
				else if(!SteamLauncherLaunched)
				{
					// Set before launching, so later frames with CountDown still at or below zero
					// neither launch nor publish again.
					SteamLauncherLaunched = true;
					SteamLauncherHandler.Launch();
					TrackModel.CountDownComplete();
					MessageHub.Publish<SteamLauncherLaunchedMessage>(new SteamLauncherLaunchedMessage(this, TrackModel.SteamLauncherTiming));
					MessageHub.Publish<GotoGSMState<RaceStateId>> (new GotoGSMState<RaceStateId> (this, RaceStateId.Drive));
				}
			}

		}
		
		public void Deactivate ()
		{
			MessageHub.Unsubscribe<SteamLauncherPressedMessage>(SteamLauncherPressedSubscriptionToken);
			MessageHub.Unsubscribe<SteamLauncherReleasedMessage>(SteamLauncherReleasedSubscriptionToken);

			SteamLauncherHandler = null;
			SteamLauncherPressedSubscriptionToken = null;
			// The finish sound uses the launcher timing held when the state is left.
			TrackModel.PlayerCar.View.PlayCountDownFinishSound(TrackModel.SteamLauncherTiming);
		}
	}
}
