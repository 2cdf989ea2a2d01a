using Happy.Messages;
using System.Collections.Generic;

namespace Crashers
{
	/// <summary>
	/// Stores the player's equipped power-ups (slot: power-up id) on the server.
	/// </summary>
	public class SetEquipPowerMsg : HappyMessageBase
	{
		public Dictionary<string, string> EquipConfig;

		public SetEquipPowerMsg(object sender, Dictionary<string, string> equipConfig) : base(sender)
		{
			EquipConfig = equipConfig;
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
