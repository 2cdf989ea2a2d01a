/*
 * Plays the race result animations: events from UI_Race first show the crash outcome and crash
 * size, then the results panel together with a forward UI sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Happy.Sound;
using Happy.UI;

namespace Crashers
{
	public class UIRace_Fraction : MonoBehaviour
	{
		public UI_Race UI_Race;

		[Inject] private IAudioController AudioController;
		[Inject] private Happy.Localization.ILocalizationService LocalizationService;

		public Animator MainAnimator;

		/// <summary>
		/// Removing handlers before adding them means a repeated call cannot attach them twice;
		/// Awake needs UI_Race to be assigned already.
		/// </summary>
		private void Awake()
		{
			DisconnectEvents();
			ConnectEvents();
		}

		private void OnDestroy()
		{
			DisconnectEvents();
		}

		private void ConnectEvents()
		{
			UI_Race.OnShowCrashResultScreen += ShowCrashResult;
			UI_Race.OnShowCrashResultScreenResult += ShowResult;

		}

		private void DisconnectEvents()
		{
			UI_Race.OnShowCrashResultScreen -= ShowCrashResult;
			UI_Race.OnShowCrashResultScreenResult -= ShowResult;
		}

		private void ShowCrashResult()
		{
			bool playerWon = UI_Race.PlayerWon;
			int crashUiIntensity = UI_Race.CrashUIIntensity;

			MainAnimator.SetBool("Win",playerWon);
			MainAnimator.SetInteger("CrashSize",crashUiIntensity);
			MainAnimator.SetBool("In",true);
		}

		private void ShowResult()
		{
			MainAnimator.SetBool("Results",true);

			AudioController.Play(AudioItems.UI_Forward, null, 0.7f, 0f, 0f);
		}
	}
}
