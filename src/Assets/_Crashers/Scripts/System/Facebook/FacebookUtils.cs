/*
 * Runs Facebook login followed by a Gamesparks link, and Facebook logout followed by unlinking and
 * a fallback sign-in. Each step publishes a request on the messenger hub and finishes a Task when
 * the matching success or failure message arrives. Each of the three flows keeps its Task and
 * IFinishableAction in fields, and a non-null Task marks that flow as running, so repeated calls
 * get the same Task back. Reply handlers are subscribed before each request is published and
 * unsubscribed in the cleanup methods. The login Task finishes only after the Gamesparks connect
 * step ends or the login fails.
 */
using UnityEngine;
using Happy.Messages;
using System;
using Crashers.Messages;
using Happy.Facebook;
using Happy.Feedback_;
using Foundation;

namespace Crashers
{
	public class FacebookUtils
	{
		private const string LOG_TAG = "FacebookUtils";
		IHappyMessengerHub MessengerHub;
		FacebookService FacebookService;

		private HappyMessageSubscriptionToken FacebookConnectSuccessToken;
		private HappyMessageSubscriptionToken FacebookDisconnectSuccessToken;
		private HappyMessageSubscriptionToken FacebookConnectFailureToken;
		private HappyMessageSubscriptionToken FacebookDisconnectFailureToken;
		private HappyMessageSubscriptionToken GCConnectSuccessToken;
		private HappyMessageSubscriptionToken GCConnectFailureToken;

		/// <summary>
		/// A non-null task means that flow is in progress; the cleanup methods set it back to null
		/// so a new request can start.
		/// </summary>
		private Task LoginWithFacebookAndConnectTask;
		private Task ConnectGamesparksWithFacebookTask;
		private Task DisconnectGamesparksWithFacebookTask;

		/// <summary>
		/// Each action is handed to its Task, and calling OnFinish on it is what completes the Task
		/// returned to callers.
		/// </summary>
		private IFinishableAction FacebookLoginAndConnectAction;
		private IFinishableAction ConnectGamesparksWithFacebookAction;
		private IFinishableAction DisconnectGamesparksWithFacebookAction;

		private Happy.Messages.HappyMessageSubscriptionToken RequestAccountDetailsSuccessToken;
		private Happy.Messages.HappyMessageSubscriptionToken RequestAccountDetailsFailureToken;

		public FacebookUtils(
			IHappyMessengerHub messengerHub,
			FacebookService facebookService)
		{
			MessengerHub = messengerHub;
			FacebookService = facebookService;
		}

		/// <summary>
		/// While a login is running, the same task is returned instead of a second login being
		/// started. The task finishes only through CleanupFacebookLogin.
		/// </summary>
		public Task LoginWithFacebookAndConnectToGamesparks()
		{
			if (LoginWithFacebookAndConnectTask == null)
			{
				FacebookLoginAndConnectAction = new FinishableAction();
				LoginWithFacebookAndConnectTask = new Task(FacebookLoginAction, FacebookLoginAndConnectAction, TaskStrategy.MainThread);
				LoginWithFacebookAndConnectTask.Start();
			}
			else
			{
				Feedback.Warning(LOG_TAG, "Facebook Login already in progress - ignore new request");
			}

			return LoginWithFacebookAndConnectTask;
		}

		void FacebookLoginAction()
		{
			try
			{
				// On success the login task stays open and the Gamesparks connect flow starts;
				// that flow's cleanup finishes this task too. On failure the task is finished
				// straight away.
				FacebookService.Login(
					(user) =>
					{
						Feedback.Log(LOG_TAG, "Facebook Login success. User: " + user.FullName);
						ConnectGamesparksWithFacebook();
					},
					(error) =>
					{
						Feedback.Warning(LOG_TAG, "login failed: " + error);
						CleanupFacebookLogin();
						Feedback.Log(LOG_TAG, "login failed - cleanup done ");
					});
			}
			catch (InvalidOperationException e)
			{
				// Only InvalidOperationException is caught here; the login task is still finished,
				// so a later login can start.
				Feedback.Error(LOG_TAG, "login failed catched exeption:  " + e.Message);
				CleanupFacebookLogin();
			}
		}

		public Task ConnectGamesparksWithFacebook()
		{
			if (ConnectGamesparksWithFacebookTask == null)
			{
				Feedback.Log(LOG_TAG, "Start connect with Gamesparks");
				ConnectGamesparksWithFacebookAction = new FinishableAction();
				ConnectGamesparksWithFacebookTask = new Task(ConnectWithGamesparks, ConnectGamesparksWithFacebookAction, TaskStrategy.MainThread);
				ConnectGamesparksWithFacebookTask.Start();
			}
			else
			{
				Feedback.Warning(LOG_TAG, "Connect with Gamesparks is already in progress - ignore new request");
			}

			return ConnectGamesparksWithFacebookTask;
		}

		/// <summary>
		/// Subscribing before publishing means a reply sent during Publish is not missed.
		/// </summary>
		void ConnectWithGamesparks()
		{
			FacebookConnectSuccessToken = MessengerHub.Subscribe<FacebookConnectMsg.Success>(ConnectSuccess);
			FacebookConnectFailureToken = MessengerHub.Subscribe<FacebookConnectMsg.Failure>(ConnectFailure);

			MessengerHub.Publish(new FacebookConnectMsg(this, true));
		}

		void ConnectSuccess(FacebookConnectMsg.Success msg)
		{
			Feedback.Log(LOG_TAG, "Connect with Gamesparks success");
			CleanupConnectWithGamesparks();
		}

		void ConnectFailure(FacebookConnectMsg.Failure msg)
		{
			Feedback.Warning(LOG_TAG, "Facebook Connect with Gamesparks failed: " + msg.ToString());
			CleanupConnectWithGamesparks();
		}

		/// <summary>
		/// Runs on both success and failure. Finishing the action completes the connect task. If a
		/// login task exists, it is finished as well, so the login task covers both the login and
		/// the connect step.
		/// </summary>
		void CleanupConnectWithGamesparks()
		{
			Feedback.Log(LOG_TAG, "Cleanup connect with Gamesparks");
			ConnectGamesparksWithFacebookAction.OnFinish();
			ConnectGamesparksWithFacebookAction = null;
			ConnectGamesparksWithFacebookTask = null;

			MessengerHub.Unsubscribe<FacebookConnectMsg.Success>(FacebookConnectSuccessToken);
			MessengerHub.Unsubscribe<FacebookConnectMsg.Failure>(FacebookConnectFailureToken);

			if (LoginWithFacebookAndConnectTask != null)
			{
				Feedback.Log(LOG_TAG, "Cleanup facebook connection request");
				CleanupFacebookLogin();
			}
			else
			{
				Feedback.Log(LOG_TAG, "no facebook connection request for cleanup");
			}
		}

		void CleanupFacebookLogin()
		{
			Feedback.Log(LOG_TAG, "Cleanup FB Login");
			FacebookLoginAndConnectAction.OnFinish();
			LoginWithFacebookAndConnectTask = null;
			FacebookLoginAndConnectAction = null;
		}

		/// <summary>
		/// Logout is called before the in-progress check, so every call logs out of Facebook even
		/// when the unlink request itself is ignored.
		/// </summary>
		public Task LogoutWithFacebookAndDisconnectGamesparks()
		{
			FacebookService.Logout();
			if (DisconnectGamesparksWithFacebookTask == null)
			{
				Feedback.Log(LOG_TAG, "Start disconnect with Gamesparks");
				DisconnectGamesparksWithFacebookAction = new FinishableAction();
				DisconnectGamesparksWithFacebookTask = new Task(DisconnectWithGamesparks, DisconnectGamesparksWithFacebookAction, TaskStrategy.MainThread);
				DisconnectGamesparksWithFacebookTask.Start();
			}
			else
			{
				Feedback.Warning(LOG_TAG, "Disconnect with Gamesparks is already in progress - ignore new request");
			}

			return DisconnectGamesparksWithFacebookTask;
		}

		/// <summary>
		/// Publishes the unlink request for the "FB" provider. Both reply handlers end the
		/// disconnect action and then run SlipIntoANewSkin.
		/// </summary>
		void DisconnectWithGamesparks()
		{
			FacebookDisconnectSuccessToken = MessengerHub.Subscribe<SocialDisconnectMsg.Success>(DisconnectSuccess);
			FacebookDisconnectFailureToken = MessengerHub.Subscribe<SocialDisconnectMsg.Failure>(DisconnectFailure);

			MessengerHub.Publish(new SocialDisconnectMsg(this, "FB"));
		}

		void DisconnectSuccess(SocialDisconnectMsg.Success msg)
		{
			DisconnectDisconnectEvents();
			SlipIntoANewSkin();
		}

		void DisconnectFailure(SocialDisconnectMsg.Failure msg)
		{
			Feedback.Warning(LOG_TAG, "Disconnect Facebook from Gamesparks failed: " + msg.ToString());

			DisconnectDisconnectEvents();

			SlipIntoANewSkin();
		}
	
		/// <summary>
		/// Signs the player back in another way after unlinking. If the Unity social local user is
		/// authenticated, a Google Play connect is requested and the Game Centre reply handlers
		/// later clear the task. Otherwise, device authentication and an account details request
		/// are published and the task is cleared here. Until then the task field stays set, so new
		/// logout requests are ignored even though the action has already finished.
		/// </summary>
		void SlipIntoANewSkin()
		{
			GCConnectSuccessToken = MessengerHub.Subscribe<GameCentreConnectMsg.Success>(ConnectSuccess);
			GCConnectFailureToken = MessengerHub.Subscribe<GameCentreConnectMsg.Failure>(ConnectFailure);

			if (UnityEngine.Social.localUser.authenticated)
			{
				MessengerHub.Publish< GooglePlayConnectMsg >(new GooglePlayConnectMsg(this));
			}
			else
			{
				MessengerHub.Publish<DeviceAuthenticationMsg>(new DeviceAuthenticationMsg(this));
				MessengerHub.Publish<RequestAccountDetailsMsg>(new RequestAccountDetailsMsg(this));
				DisconnectGamesparksWithFacebookTask = null;
			}
		}

		/// <summary>
		/// Both Game Centre outcomes refresh the account details, then drop the subscriptions and
		/// the disconnect task.
		/// </summary>
		void ConnectSuccess(GameCentreConnectMsg.Success msg)
		{
			MessengerHub.Publish<Happy.Messages.RequestAccountDetailsMsg>(new Happy.Messages.RequestAccountDetailsMsg(this));
			DisconnectGCEvents();
		}

		void ConnectFailure(GameCentreConnectMsg.Failure msg)
		{
			MessengerHub.Publish<Happy.Messages.RequestAccountDetailsMsg>(new Happy.Messages.RequestAccountDetailsMsg(this));
			DisconnectGCEvents();
		}

		void DisconnectGCEvents()
		{
			DisconnectGamesparksWithFacebookTask = null;
			MessengerHub.Unsubscribe<GameCentreConnectMsg.Success>(GCConnectSuccessToken);
			MessengerHub.Unsubscribe<GameCentreConnectMsg.Failure>(GCConnectFailureToken);
		}

		void DisconnectDisconnectEvents()
		{
			// The null check keeps a second call from calling OnFinish on an action that has
			// already been cleared.
			if (DisconnectGamesparksWithFacebookAction != null)
			{
				DisconnectGamesparksWithFacebookAction.OnFinish();
				DisconnectGamesparksWithFacebookAction = null;
			}

			MessengerHub.Unsubscribe<FacebookConnectMsg.Success>(FacebookDisconnectSuccessToken);
			MessengerHub.Unsubscribe<FacebookConnectMsg.Failure>(FacebookDisconnectFailureToken);
		}
	}
}
