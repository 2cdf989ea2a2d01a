/*
 * On each frame with exactly four touches, opens the top bar's dev UI if a top bar exists,
 * otherwise toggles the automation menu UI. This repeats on every frame the four touches stay
 * down.
 */
using UnityEngine;

namespace Crashers
{
	public class UIDevManager : MonoBehaviour
	{
		void Update()
		{
			bool show = Input.touchCount == 4;

			if(show)
			{
				var topbar = UI_Topbar.current;
				if(topbar != null)
				{
					topbar.ShowDevUI();
				}
				else if(Automation.Instance)
				{
					Automation.Instance.ToggleUI(Automation_UI.VisibleStates.Menu);
				}
			}
		}
	}
}
