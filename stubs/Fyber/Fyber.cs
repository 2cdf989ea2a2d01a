// Stand-in for the Fyber SDK (FyberPlugin): rewarded video ads. It starts; no ad is available, so a request answers
// "not available" and the game's "no video" path runs, unless a test's own call (Fyber.StandIn.OfferVideo) makes a
// rewarded video available, which then plays to its end. Callbacks answer on a later frame, as the SDK's do.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace FyberPlugin
{
	public class Fyber
	{
		string appId;

		public static Fyber With(string appId)
		{
			return new Fyber { appId = appId };
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			return this;
		}

		public void Start()
		{
			Debug.Log("Fyber: started for app " + appId);
		}

		// The test hook of this stand-in. Default (and again after UnityEngine.StandIn.Player.Reset): no video.
		public static class StandIn
		{
			// From now on a request finds a rewarded video, and a started video plays to its end ("CLOSE_FINISHED").
			public static void OfferVideo()
			{
				FyberCallback.Host.videoAvailable = true;
			}
		}
	}

	public static class FyberLogger
	{
		public static void EnableLogging(bool shouldLog)
		{
		}
	}

	public enum AdFormat { OFFER_WALL, REWARDED_VIDEO, INTERSTITIAL, BANNER }

	public enum AdStatus { OK, Error }

	public static class FyberCallback
	{
		public static event Action<Ad> AdAvailable
		{
			add { Host.adAvailable += value; }
			remove { Host.adAvailable -= value; }
		}

		public static event Action<AdFormat> AdNotAvailable
		{
			add { Host.adNotAvailable += value; }
			remove { Host.adNotAvailable -= value; }
		}

		public static event Action<string> NativeError
		{
			add { Host.nativeError += value; }
			remove { Host.nativeError -= value; }
		}

		public static event Action<RequestError> RequestFail
		{
			add { Host.requestFail += value; }
			remove { Host.requestFail -= value; }
		}

		public static event Action<AdResult> AdFinished
		{
			add { Host.adFinished += value; }
			remove { Host.adFinished -= value; }
		}

		static FyberHost host;

		internal static FyberHost Host
		{
			get { return SdkObject.Get(ref host, "FyberCallbacks"); }
		}

		internal static void Later(Action<FyberHost> action)
		{
			SdkObject.Later(Host, action);
		}
	}

	// The SDK's hidden object (SdkObject): it holds the listeners and the test hook's state; it runs the callbacks on a
	// later frame.
	sealed class FyberHost : MonoBehaviour
	{
		internal Action<Ad> adAvailable;
		internal Action<AdFormat> adNotAvailable;
		internal Action<string> nativeError;
		internal Action<RequestError> requestFail;
		internal Action<AdResult> adFinished;
		internal bool videoAvailable;
	}

	public class Ad
	{
		public AdFormat AdFormat { get; private set; }

		internal Ad(AdFormat format)
		{
			AdFormat = format;
		}

		// The video plays to its end.
		public void Start()
		{
			FyberCallback.Later(host =>
			{
				if (host.adFinished != null)
					host.adFinished(new AdResult { AdFormat = AdFormat, Status = AdStatus.OK, Message = "CLOSE_FINISHED" });
			});
		}
	}

	public class AdResult
	{
		public AdFormat AdFormat { get; internal set; }
		public AdStatus Status { get; internal set; }
		public string Message { get; internal set; }
	}

	public class RequestError
	{
		public string Description { get; internal set; }
	}

	public class RewardedVideoRequester
	{
		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUserOnCompletion)
		{
			return this;
		}

		public void Request()
		{
			FyberCallback.Later(host =>
			{
				if (host.videoAvailable)
				{
					if (host.adAvailable != null)
						host.adAvailable(new Ad(AdFormat.REWARDED_VIDEO));
				}
				else if (host.adNotAvailable != null)
					host.adNotAvailable(AdFormat.REWARDED_VIDEO);
			});
		}
	}

	public class PluginBridge
	{
		public static readonly PluginBridge bridge = new PluginBridge();

		public void ShowTestSuite()
		{
			Debug.Log("Fyber: the integration test suite is not available on this device");
		}
	}

	// Banner sizes of the mediated networks (InMobi's constants use them); no banner is ever shown.
	public class BannerSize
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		public BannerSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public class NetworkBannerSize
	{
		public string Network { get; private set; }
		public BannerSize Size { get; private set; }

		public NetworkBannerSize(string network, BannerSize size)
		{
			Network = network;
			Size = size;
		}
	}
}
