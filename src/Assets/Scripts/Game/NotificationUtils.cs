/*
 * Connects the UTNotifications manager to the game. The constructor hooks the manager's
 * registration, click and receive events. Co_Init enables notifications when the user's option is
 * on and subscribes to the notification messages. Registration ids are sent to GameSparks by a
 * coroutine. A clicked notification carrying a metrics_id is published as NotificationReceivedMsg,
 * but until SendCachedNotification has run, the id is only cached and published then.
 */
using Happy.Feedback_;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Foundation;
using System.Collections;
using UTNotifications;
using System.Collections.Generic;
using Zenject;
using Happy.Messages;

namespace Crashers
{
    public class NotificationUtils
    {
    	private const string LOG_TAG = "NotificationUtils";

		/// <summary>
		/// Filled by field injection after construction, so the constructor does not use it.
		/// </summary>
		[Inject] private IHappyMessengerHub MessengerHub;
    	
		private UserAccount UserAccount;
		private UTNotifications.Manager notificationsManager;
		private HappyMessageSubscriptionToken NotificationReceivedMsgToken;
		private HappyMessageSubscriptionToken NotificationReceivedMsgSuccessToken;
		private HappyMessageSubscriptionToken NotificationReceivedMsgFailureToken;

		/// <summary>
		/// An empty string means nothing is cached. A later click before sending overwrites the
		/// cached id.
		/// </summary>
		private string CachedMessageID;
		/// <summary>
		/// Stays false until SendCachedNotification runs. Clicks before that are cached, and clicks
		/// after it publish at once.
		/// </summary>
		private bool CachedMessageSent;

        public NotificationUtils( UserAccount UserAccount )
		{
			this.UserAccount = UserAccount;
			this.CachedMessageID = string.Empty;
			this.CachedMessageSent = false;

			notificationsManager = UTNotifications.Manager.Instance;
			notificationsManager.OnSendRegistrationId += SendRegistrationId;
			notificationsManager.OnNotificationClicked += OnNotificationClicked;
			notificationsManager.OnNotificationsReceived += OnNotificationsReceived;
		}

		public IEnumerator Co_Init()
		{
			Feedback.Info(LOG_TAG, "Initializing notfications system");
			if(this.UserAccount.OptionsSettings.Notifications)
			{
				EnableNotifications();
			}

			NotificationReceivedMsgToken = MessengerHub.Subscribe<NotificationReceivedMsg>(msg => {});
			NotificationReceivedMsgSuccessToken = MessengerHub.Subscribe<NotificationReceivedMsg.Success>(msg => {});
			NotificationReceivedMsgFailureToken = MessengerHub.Subscribe<NotificationReceivedMsg.Failure>(msg => {});

			yield return null;
		}

		public void EnableNotifications()
		{
			Feedback.Info(LOG_TAG, "Enabling notifications");

			bool initResult = notificationsManager.Initialize(true, 0, true);
			// The enabled state follows the result of Initialize, so a failed initialization
			// leaves notifications disabled.
			notificationsManager.SetNotificationsEnabled(initResult);
			notificationsManager.SetBadge(0);
		}

		public void DisableNotifications()
		{
			Feedback.Info(LOG_TAG, "Disabling notfications");
			notificationsManager.SetNotificationsEnabled(false);
			notificationsManager.CancelAllNotifications();
		}

		public void SendCachedNotification()
		{
			//Must have actual notification data by this point
			if(CachedMessageID != string.Empty) {
				MessengerHub.Publish<NotificationReceivedMsg>(new NotificationReceivedMsg(this, CachedMessageID, true));
			}
			// The cache is cleared and the sent flag is set even when nothing was cached, so later
			// clicks publish directly.
			this.CachedMessageID = string.Empty;
			this.CachedMessageSent = true;
		}

		public bool NotificationsState()
		{
			return this.notificationsManager.NotificationsEnabled();
		}

		protected void SendRegistrationId(string providerName, string registrationId)
		{
			TaskManager.StartRoutine(GSSendRegistrationId(providerName, registrationId), string.Empty);
		}

		protected IEnumerator GSSendRegistrationId(string providerName, string registrationId)
		{
			Feedback.Log(LOG_TAG, "Registering notifications with GameSparks");

			var request = new PushRegistrationRequest();
			// The flag is set by the callback on both success and error, so the loop below ends
			// once any response arrives.
			bool isComplete = false;

			request.SetPushId(registrationId);
			request.Send((successReponse) => {
				if(!successReponse.HasErrors)
				{
					isComplete = true;
				}
				else
				{
					isComplete = true;
					Feedback.Error(LOG_TAG, "Problem registering notifications with GameSparks");
				}
			});

			while(!isComplete) yield return null;
		}

		protected void OnNotificationClicked(ReceivedNotification notification)
		{
			// The badge is reset only while notifications are enabled.
			if(this.notificationsManager.NotificationsEnabled())
			{
				notificationsManager.SetBadge(0);
			}

			// Clicks without a metrics_id in their user data publish nothing.
			if(notification.userData.ContainsKey("metrics_id"))
			{
				if(this.CachedMessageSent)
				{
					MessengerHub.Publish<NotificationReceivedMsg>(new NotificationReceivedMsg(this, notification.userData["metrics_id"], true));
				}
				else
				{
					this.CachedMessageID = notification.userData["metrics_id"];
				}
			}
		}

		protected void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
		{
			//Do nothing
		}
    }
}
