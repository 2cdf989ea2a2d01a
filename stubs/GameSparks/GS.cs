// Stand-in for the GameSparks server and SDK (GameSparks.Core): the GS entry point. Available once the
// GameSparksUnity object has started; Authenticated once an authentication request has been answered without error.
using System;

namespace GameSparks.Core
{
	public static class GS
	{
		static bool available;

		public static bool Available { get { return available; } }

		public static bool Authenticated { get; internal set; }

		/// <summary>Called with true when the connection comes up (and false when it goes down).</summary>
		public static Action<bool> GameSparksAvailable { get; set; }

		public static IGSPlatform GSPlatform { get; internal set; }

		static GS() { GSPlatform = new Platform(); }

		/// <summary>Drops the session: the player has to authenticate again.</summary>
		public static void Reset() { Authenticated = false; }

		internal static void ResetStandIn()
		{
			available = false;
			Authenticated = false;
			GameSparksAvailable = null;
			GSPlatform = new Platform();
		}

		internal static void SetAvailable(bool value)
		{
			if (available == value) return;
			available = value;
			if (GameSparksAvailable != null) GameSparksAvailable(value);
		}

		class Platform : IGSPlatform
		{
			public int RequestTimeoutSeconds { get; set; }

			public void ExecuteOnMainThread(Action action) { action(); }
		}
	}

	public interface IGSPlatform
	{
		int RequestTimeoutSeconds { get; set; }

		void ExecuteOnMainThread(Action action);
	}
}
