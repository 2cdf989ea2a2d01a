// Stand-in for UTNotifications (local and push notifications): the manager initialises, registers the device for push
// (the registration id answers on a later frame, as the plugin's does) and keeps its enabled flag; nothing is
// delivered unless a test's own call (Manager.StandIn.Deliver) raises a notification.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public readonly string title;
		public readonly string text;
		public readonly int id;
		public readonly IDictionary<string, string> userData;

		public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData)
		{
			this.title = title;
			this.text = text;
			this.id = id;
			this.userData = userData ?? new Dictionary<string, string>();
		}
	}

	public class Manager : MonoBehaviour
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);
		public delegate void OnNotificationClickedHandler(ReceivedNotification notification);
		public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

		public event OnSendRegistrationIdHandler OnSendRegistrationId;
		public event OnNotificationClickedHandler OnNotificationClicked;
		public event OnNotificationsReceivedHandler OnNotificationsReceived;

		const string PROVIDER = "FCM";

		static Manager instance;

		bool initialized;
		bool notificationsEnabled;

		public static Manager Instance
		{
			get { return SdkObject.Get(ref instance, "UTNotificationsManager"); }
		}

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			initialized = true;
			notificationsEnabled = true;
			StartCoroutine(Co_Register());
			return true;
		}

		IEnumerator Co_Register()
		{
			yield return null;
			if (OnSendRegistrationId != null)
				OnSendRegistrationId(PROVIDER, "stand-in-registration-" + SystemInfo.deviceUniqueIdentifier);
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			notificationsEnabled = enabled;
		}

		public bool NotificationsEnabled()
		{
			return initialized && notificationsEnabled;
		}

		public void SetBadge(int bandgeNumber)
		{
		}

		public void CancelAllNotifications()
		{
		}

		// The test hook of this stand-in. Default: nothing is delivered.
		public static class StandIn
		{
			// Delivers a notification now, if notifications are initialised and enabled: the received event, then the
			// clicked event if the player opened it. Returns whether it was delivered.
			public static bool Deliver(ReceivedNotification notification, bool clicked)
			{
				Manager manager = Instance;
				if (!manager.NotificationsEnabled())
					return false;
				if (manager.OnNotificationsReceived != null)
					manager.OnNotificationsReceived(new List<ReceivedNotification> { notification });
				if (clicked && manager.OnNotificationClicked != null)
					manager.OnNotificationClicked(notification);
				return true;
			}
		}
	}
}
