using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Asks RootGameStateMachine to go back to the previous state on its back stack (the states of tracked
	/// GotoGSMState requests).
	/// </summary>
	public class GotoLastGSMState : HappyMessageBase
	{
		public LoadingScreenId LoadinScreenId { get; private set; }

		public GotoLastGSMState(object sender, LoadingScreenId loadingScreenId = LoadingScreenId.None) : base(sender)
		{
			LoadinScreenId = loadingScreenId;
		}
	}
}
