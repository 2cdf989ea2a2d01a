using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Happy.Feedback_;
using UnityEngine;

namespace Happy.Facebook
{
	/// <summary>
	/// The game's access to Facebook over the SDK: initialising it, the player's login and user, app link data and
	/// profile pictures. Errors (and a cancelled login) reach the caller's error callback as a message.
	/// </summary>
	public class FacebookService
	{
		private const string LOG_TAG = "FacebookService";
		private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };
		private const string USER_QUERY = "/me?fields=id,first_name,name";
		private const string PROFILE_PICTURE_URL = "https://graph.facebook.com/{0}/picture?type=square&width=128&height=128";

		/// <summary>
		/// The player once logged in and the user loaded; null otherwise.
		/// </summary>
		public FacebookUser CurrentUser { get; private set; }

		/// <summary>
		/// The app link the game was last opened with (empty when none).
		/// </summary>
		public string ApplinkUrl { get; set; }

		public bool IsLoggedIn
		{
			get { return FB.IsInitialized && FB.IsLoggedIn; }
		}

		public void Init(Action onSuccess, Action<string> onError)
		{
			if (FB.IsInitialized)
			{
				OnInitialized(onSuccess, onError);
				return;
			}

			FB.Init(() => OnInitialized(onSuccess, onError));
		}

		private void OnInitialized(Action onSuccess, Action<string> onError)
		{
			if (!FB.IsInitialized)
			{
				onError("Facebook SDK failed to initialize");
				return;
			}

			FB.ActivateApp();
			if (FB.IsLoggedIn && CurrentUser == null)
			{
				// Logged in from an earlier session: the user is loaded before the init counts as done.
				LoadCurrentUser(user => onSuccess(), error =>
				{
					Feedback.Warning(LOG_TAG, "Could not load the logged in user: " + error);
					onSuccess();
				});
				return;
			}

			onSuccess();
		}

		/// <summary>
		/// Logs the player in and loads the user. Throws InvalidOperationException if the SDK is not initialised.
		/// </summary>
		public void Login(Action<FacebookUser> onSuccess, Action<string> onError)
		{
			FB.LogInWithReadPermissions(READ_PERMISSIONS, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					onError(result.Error);
				}
				else if (result.Cancelled || !FB.IsLoggedIn)
				{
					Feedback.Log(LOG_TAG, "Login cancelled");
					onError("Login cancelled");
				}
				else
				{
					LoadCurrentUser(onSuccess, onError);
				}
			});
		}

		public void Logout()
		{
			if (FB.IsLoggedIn)
			{
				FB.LogOut();
			}
			CurrentUser = null;
		}

		private void LoadCurrentUser(Action<FacebookUser> onSuccess, Action<string> onError)
		{
			FB.API(USER_QUERY, HttpMethod.GET, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					onError(result.Error);
					return;
				}

				CurrentUser = new FacebookUser
				{
					Id = ResultString(result, "id"),
					FirstName = ResultString(result, "first_name"),
					FullName = ResultString(result, "name")
				};
				Feedback.Log(LOG_TAG, "Logged in as " + CurrentUser.FullName);
				onSuccess(CurrentUser);
			});
		}

		private static string ResultString(IResult result, string key)
		{
			object value;
			return result.ResultDictionary.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
		}

		/// <summary>
		/// The app link the game was opened with: its whole url, its path and its query arguments.
		/// </summary>
		public void GetAppLinkData(Action<string, string, Dictionary<string, string>> onSuccess, Action<string> onError)
		{
			FB.GetAppLink(result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					onError(result.Error);
					return;
				}
				if (string.IsNullOrEmpty(result.Url))
				{
					onError("No app link data");
					return;
				}

				ApplinkUrl = result.Url;
				Uri uri;
				if (!Uri.TryCreate(result.Url, UriKind.Absolute, out uri))
				{
					onError("Invalid app link: " + result.Url);
					return;
				}

				var args = new Dictionary<string, string>();
				foreach (string pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] keyValue = pair.Split(new[] { '=' }, 2);
					args[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty;
				}
				onSuccess(result.Url, uri.AbsolutePath, args);
			});
		}

		/// <summary>
		/// Downloads the user's profile picture into the target sprite's texture, on the host's coroutines. Without
		/// the picture the sprite keeps its image.
		/// </summary>
		public void LoadProfilePicToSprite(FacebookUser user, Sprite target, MonoBehaviour coroutineHost)
		{
			if (user == null || target == null || string.IsNullOrEmpty(user.Id))
			{
				return;
			}
			coroutineHost.StartCoroutine(Co_LoadProfilePic(user, target));
		}

		private IEnumerator Co_LoadProfilePic(FacebookUser user, Sprite target)
		{
			using (var www = new WWW(string.Format(PROFILE_PICTURE_URL, user.Id)))
			{
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					Feedback.Warning(LOG_TAG, "Profile picture of " + user.Id + " not loaded: " + www.error);
					yield break;
				}
				www.LoadImageIntoTexture(target.texture);
			}
		}
	}
}
