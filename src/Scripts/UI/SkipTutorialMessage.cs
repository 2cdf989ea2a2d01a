using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Dev tool: ends the running tutorial.
	/// </summary>
	public class SkipTutorialMessage : HappyMessageBase
	{
		public SkipTutorialMessage(object sender) : base(sender)
		{
		}
	}
}
