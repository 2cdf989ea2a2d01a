using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player pressed the steam launcher at the start; the count down waits CountDownDelay seconds.
	/// PressTime: when it was pressed.
	/// </summary>
	public class SteamLauncherPressedMessage : HappyMessageBase
	{
		public float PressTime;
		public float CountDownDelay;

		public SteamLauncherPressedMessage(object sender, float pressTime, float countDownDelay) : base(sender)
		{
			PressTime = pressTime;
			CountDownDelay = countDownDelay;
		}
	}
}
