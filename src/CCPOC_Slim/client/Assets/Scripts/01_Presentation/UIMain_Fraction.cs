/*
 * Hides the main start screen when the tap-to-start state exits, then destroys this object; the
 * continuation is attached before the hide task starts.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Happy.CheckpointUtils;
using Happy.Audio;
using Happy.Sound;

namespace Crashers
{
	public class UIMain_Fraction : MonoBehaviour
	{
		public UIScreen MainScreen;

		private void Start()
		{
			GameStates.TapToStartState.OnTapToStartStateExited += HideStartScreen;
		}

		private void HideStartScreen()
		{
			Foundation.Task showTask = MainScreen.Hide();
			
			showTask.ContinueWith(delegate(Foundation.Task t)
			{
				Destroy(this.gameObject);
			});

			showTask.Start();
		}
	}
}
