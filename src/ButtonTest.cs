using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Happy.Messages;
using Crashers;

namespace Crashers
{
	/**
	 * Button with debugging purposes. Used for development only.
	 * Sends the messages for pressing the shared trigger, for the steam launcher
	 * and for skipping the car presentation.
	 */
	public class ButtonTest : MonoBehaviour
	{
		/// <summary>
		/// Field injection by Zenject means MessageHub is null unless the container injects this
		/// object.
		/// </summary>
		[Inject]
		IHappyMessengerHub MessageHub;
		
		public void SendTriggerMessage()
		{
			GearShiftMessageUIButtonPressed message = new GearShiftMessageUIButtonPressed (this);
			MessageHub.Publish<GearShiftMessageUIButtonPressed> (message);
		}
		
		public void SendSkipMessage()
		{
			FinishCarPornMessage message = new FinishCarPornMessage (this);
			// TrackControllerCarPornStrategy listens for this message type and then requests
			// CountDown.
			MessageHub.Publish<FinishCarPornMessage>(message);
		}
		
		public void SteamLauncherPressed()
		{
			SteamLauncherPressedMessage message = new SteamLauncherPressedMessage (this, 0f, 0f);
			MessageHub.Publish<SteamLauncherPressedMessage> (message);
		}
		
		public void SteamLauncherReleased()
		{
			SteamLauncherReleasedMessage message = new SteamLauncherReleasedMessage (this);
			MessageHub.Publish<SteamLauncherReleasedMessage>(message);
		}

		public void SkipCarPorn()
		{
			SkipCarPornMessage message = new SkipCarPornMessage(this);
			MessageHub.Publish<SkipCarPornMessage> (message);
		}
	}
}
