using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The car passed the race's last action moment.
	/// </summary>
	public class ActionMomentMessagePassedLastOne : HappyMessageBase
	{
		/// <summary>
		/// Carries no data; receivers learn only that it happened and who sent it.
		/// </summary>
		public ActionMomentMessagePassedLastOne(object sender) : base(sender)
		{
		}
	}
}
