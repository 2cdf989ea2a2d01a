/*
 * Wraps the rewarded video SDK. Initialize starts the SDK with the app id and security token and
 * hooks its callbacks, RequestVideoAdvert asks for one ad, ShowVideo plays it, and OnAdFinished
 * marks a reward for ClaimReward to clear. The public flags are the state callers poll; Requesting
 * is cleared by the available, not-available and request-fail callbacks. SkipVideoCheat makes the
 * request and availability checks return true and makes ShowVideo grant the reward at once.
 */
using UnityEngine;

using FyberPlugin;
using Happy.AutoBuildSystem;
using Happy.Feedback_;

namespace Crashers
{
	public class FyberHandler
	{
		private const string LOG_TAG = "FyberHandler";

		private const string appId = "YOUR_FYBER_APP_ID";
		private const string securityToken = "YOUR_FYBER_SECURITY_TOKEN";
		private Ad						rewardedVideoAd;

		public bool						Requesting;
		public bool						Playing;
		public bool						RewardAvailable;
		public bool						SkipVideoCheat;

		private string RESOURCE_PATH = "Settings";

		public FyberHandler()
		{
		}

		public void Initialize()
		{
			Happy.AutoBuildSystem.Settings settings = SettingsLoader.LoadSettings(RESOURCE_PATH);
			// SDK logging follows the FeedbackLog flag of the settings loaded from the Settings
			// resource.
			FyberLogger.EnableLogging(settings.FeedbackLog);
			Feedback.Log(LOG_TAG, "Init Fyber Handler");
			Fyber.With(appId)
				.WithSecurityToken(securityToken)
				.Start();
			InstallHandlers();
		}

		void InstallHandlers()
		{
			FyberCallback.AdAvailable += OnAdAvailable;
			FyberCallback.AdNotAvailable += OnAdNotAvailable;
			FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
			FyberCallback.RequestFail += OnRequestFail;
			FyberCallback.AdFinished += OnAdFinished;
		}

		void UninstallHandlers()
		{
			FyberCallback.AdAvailable -= OnAdAvailable;
			FyberCallback.AdNotAvailable -= OnAdNotAvailable;
			FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
			FyberCallback.RequestFail -= OnRequestFail;
			FyberCallback.AdFinished -= OnAdFinished;
		}

		public void OnNativeExceptionReceivedFromSDK(string message)
		{
			Feedback.Error(LOG_TAG, message);
		}

		private void OnAdAvailable(Ad ad)
		{
			Feedback.Log(LOG_TAG, "OnAdAvailable: " + ad.AdFormat);

			if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				rewardedVideoAd = ad;
			}
			Requesting = false;
		}

		private void OnAdNotAvailable(AdFormat adFormat)
		{
			Feedback.Log(LOG_TAG, "OnAdNotAvailable: " + adFormat);
			if (adFormat == AdFormat.REWARDED_VIDEO)
			{
				rewardedVideoAd = null;
			}
			Requesting = false;
		}

		private void OnRequestFail(RequestError error)
		{
			Feedback.Log(LOG_TAG, "Fyber OnRequestError: " + error.Description);
			Requesting = false;
		}

		private void OnAdFinished(AdResult result)
		{
			Playing = false;
			if (result.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				Feedback.Log("Fyber", "Rewarded video closed with result: " + result.Status + " and message: " + result.Message);

				// Only a rewarded video closed with status OK and the message CLOSE_FINISHED
				// grants the reward; any other close leaves RewardAvailable unchanged.
				if ((result.Status == AdStatus.OK) && (result.Message == "CLOSE_FINISHED"))
				{
					RewardAvailable = true;
				}
			}
		}

		public bool RequestVideoAdvert()
		{
			if (SkipVideoCheat)
			{
				return true;
			}

			// Returns false while a request is in flight or an ad is already held, so at most one
			// ad is requested at a time; true means a request was sent.
			if (Requesting || rewardedVideoAd != null)
			{
				return false;
			}
			Feedback.Log(LOG_TAG, "StartRequest");
			Requesting = true;
			RewardedVideoRequester.Create()
				.NotifyUserOnCompletion(false)
				.Request();

			return true;
		}

		public void ShowVideo()
		{
			if (SkipVideoCheat)
			{
				RewardAvailable = true;
				return;
			}
			Feedback.Log(LOG_TAG, "Show video: " + (rewardedVideoAd != null));
			if (rewardedVideoAd != null)
			{
				// The held ad is cleared after it starts, so another RequestVideoAdvert is needed
				// before the next show.
				SystemLoader.SkipConnectionError = true;
				Playing = true;
				rewardedVideoAd.Start();
				rewardedVideoAd = null;
			}
		}

		public bool AdIsAvailable()
		{
			if (SkipVideoCheat)
			{
				return true;
			}
			return (Requesting == false) && (rewardedVideoAd != null);
		}

		public void ClaimReward()
		{
			RewardAvailable = false;
		}
	}
}
