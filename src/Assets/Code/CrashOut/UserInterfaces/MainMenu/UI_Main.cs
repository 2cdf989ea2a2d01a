/*
 * Main menu screen that exposes itself through the static Instance between Awake and OnDestroy. It
 * quits the application on request and destroys the splash-screen objects once the hide transition
 * has completed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Foundation;
using UnityEngine.UI;
using Happy.UI;

namespace Crashers
{
	public class UI_Main : UIScreen
	{
		#region Public_Members

		[Header("References")]
		public Animator OutdatedVersionPopupAnimator;
		public GameObject NoConnectionMessage;
		public GameObject LoadingIndicator;
		public GameObject[] DisposableSplashScreenParts;
		public static UI_Main Instance;

		public override Task Hide()
		{
			return base.Hide()
				.ContinueWith((Task t) =>
					{
						// Kill the splashscreen after hide fadeout
						foreach(GameObject go in DisposableSplashScreenParts)
						{
							Destroy(go);
						}
					}
				);
		}

		public void QuitGame()
		{
			Application.Quit();
		}

		#endregion Public_Members

		#region Unity_Callbacks

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			// Clearing the field here keeps Instance from referring to a destroyed screen.
			Instance = null;
		}

		#endregion Unity_Callbacks
	}
}
