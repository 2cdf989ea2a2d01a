using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player released the steam launcher.
	/// </summary>
	public class SteamLauncherReleasedMessage : HappyMessageBase
	{
		public SteamLauncherReleasedMessage(object sender) : base(sender)
		{
		}
	}
}
