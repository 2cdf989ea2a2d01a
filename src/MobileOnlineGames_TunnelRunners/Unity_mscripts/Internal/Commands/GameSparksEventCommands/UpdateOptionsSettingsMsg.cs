/*
 * A messenger-hub request that carries the player's options data; its nested Success and Failure
 * replies carry no payload, so a listener learns only whether the store worked.
 */
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Stores the player's options on the server.
	/// </summary>
	public class UpdateOptionsSettingsMsg : HappyMessageBase
	{
		public OptionsSettingsData OptionsSettings;

		public UpdateOptionsSettingsMsg(object sender, OptionsSettingsData optionsSettings) : base(sender)
		{
			OptionsSettings = optionsSettings;
		}

		public class Success : HappyMessageBase
		{
			public Success(object sender) : base(sender)
			{
			}
		}

		public class Failure : HappyMessageBase
		{
			public Failure(object sender) : base(sender)
			{
			}
		}
	}
}
