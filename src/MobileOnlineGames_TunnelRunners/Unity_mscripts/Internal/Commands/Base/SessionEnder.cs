using Happy.Feedback_;

namespace Crashers
{
	/// <summary>
	/// Ends the player's session when the server reports it expired (the account is in use elsewhere) or after
	/// a dev reset of the account: from then on GameSparks events are no longer sent and the session-expired
	/// message stays on screen until the game is started again.
	/// </summary>
	public static class SessionEnder
	{
		private const string LOG_TAG = "SessionEnder";

		public static bool SessionEnded { get; private set; }

		public static void EndSession()
		{
			if (SessionEnded)
			{
				return;
			}

			SessionEnded = true;
			Feedback.Warning(LOG_TAG, "Session ended, no more requests are sent");
			new PopupSystemUtils(null).ShowSessionExpiredError();
		}
	}
}
