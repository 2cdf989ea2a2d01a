using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player's account changed.
	/// </summary>
	public class UserAccountChangedMsg : HappyMessageBase
	{
		public UserAccount UserAccount;

		public UserAccountChangedMsg(object sender, UserAccount userAccount) : base(sender)
		{
			UserAccount = userAccount;
		}
	}
}
