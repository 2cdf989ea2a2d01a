/*
 * Animates the restart screen: Show sets "In" and keeps a task awaiting "InDone" for GetShowTask,
 * and Hide clears "In" and awaits "OutDone".
 */
using Foundation;
using UnityEngine;
using Happy.UI;

namespace Crashers
{
	public class UI_Restart : UIScreen
	{
		private Task ShowTask;

		public Task GetShowTask()
		{
			return ShowTask;
		}

		public override void Show()
		{
			ShowTask = MainAnimator.SetBoolAndWaitForFinishableAction("In", true, "InDone");
		}

		public override Task Hide()
		{
			return MainAnimator.SetBoolAndWaitForFinishableAction("In", false, "OutDone");
		}
	}
}
