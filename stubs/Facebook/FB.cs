// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in. It initialises; the player is not logged in and a
// login attempt ends as cancelled, unless a test's own call (FB.StandIn.LogIn) sets a logged-in user. Callbacks answer
// on a later frame, as the SDK's do. Nothing leaves the device: no app events, no app link, no graph beyond "me".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	// The SDK's own object in the scene (the game keeps it alive across a restart).
	public interface IFacebook
	{
	}

	public static class FB
	{
		public static bool IsInitialized
		{
			get { return FacebookHost.Instance.initialized; }
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			FacebookHost.Later(() =>
			{
				FacebookHost.Instance.initialized = true;
				if (onInitComplete != null)
					onInitComplete();
			});
		}

		// App events are not sent from here.
		public static void ActivateApp()
		{
			CheckInitialized();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			CheckInitialized();
			FacebookHost.Later(() =>
			{
				FacebookUserData user = FacebookHost.Instance.user;
				FacebookResult result;
				if (user == null)
				{
					result = new FacebookResult { Cancelled = true };
					result.ResultDictionary["cancelled"] = true;
				}
				else
				{
					AccessToken.CurrentAccessToken = new AccessToken(user.Id);
					result = new FacebookResult { AccessToken = AccessToken.CurrentAccessToken };
					result.ResultDictionary["user_id"] = user.Id;
					result.ResultDictionary["access_token"] = AccessToken.CurrentAccessToken.TokenString;
				}
				if (callback != null)
					callback(result);
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		// Graph calls: only "me" (the logged-in user's id, first_name and name) is known here.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			CheckInitialized();
			FacebookHost.Later(() =>
			{
				FacebookResult result = new FacebookResult();
				string path = query.TrimStart('/').Split('?')[0];
				if (!IsLoggedIn)
					result.Error = "Not logged in";
				else if (path != "me" || method != HttpMethod.GET)
					result.Error = "Graph request not available on this device: " + query;
				else
				{
					FacebookUserData user = FacebookHost.Instance.user;
					result.ResultDictionary["id"] = user.Id;
					result.ResultDictionary["first_name"] = user.FirstName;
					result.ResultDictionary["name"] = user.Name;
				}
				if (callback != null)
					callback(result);
			});
		}

		// The game was not opened from an app link.
		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			CheckInitialized();
			FacebookHost.Later(() =>
			{
				if (callback != null)
					callback(new FacebookResult());
			});
		}

		static void CheckInitialized()
		{
			if (!IsInitialized)
				throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
		}

		// The test hook of this stand-in. Default (and again after UnityEngine.StandIn.Player.Reset): no Facebook
		// user, not logged in.
		public static class StandIn
		{
			// Logs this user in at once; later login attempts succeed with it (also after FB.LogOut).
			public static void LogIn(string userId, string firstName, string name)
			{
				FacebookHost.Instance.user = new FacebookUserData { Id = userId, FirstName = firstName, Name = name };
				AccessToken.CurrentAccessToken = new AccessToken(userId);
			}
		}
	}

	sealed class FacebookUserData
	{
		public string Id;
		public string FirstName;
		public string Name;
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken
		{
			get { return FacebookHost.Instance.token; }
			internal set { FacebookHost.Instance.token = value; }
		}

		internal AccessToken(string userId)
		{
			TokenString = "stand-in-token-" + userId;
		}

		public string TokenString { get; private set; }
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
	}

	public interface IShareResult : IResult
	{
	}

	sealed class FacebookResult : ILoginResult, IGraphResult, IAppLinkResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
		public AccessToken AccessToken { get; set; }
		public string Url { get { return string.Empty; } }
	}

	// The SDK's hidden object (SdkObject): it holds the SDK's state, a game restart leaves it alone (IFacebook), and it
	// answers the callbacks on a later frame.
	sealed class FacebookHost : MonoBehaviour, IFacebook
	{
		static FacebookHost instance;

		internal bool initialized;
		internal AccessToken token;
		internal FacebookUserData user;

		internal static FacebookHost Instance
		{
			get { return SdkObject.Get(ref instance, "UnityFacebookSDKPlugin"); }
		}

		internal static void Later(Action action)
		{
			SdkObject.Later(Instance, host => action());
		}
	}
}
