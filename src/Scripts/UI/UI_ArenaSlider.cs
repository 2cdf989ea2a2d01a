/*
 * Drives the arena progress bar. Setup stores the maximum progress and, when a level can be
 * claimed and no tutorial is running, shows a level-up popup whose callback checks for a full bar
 * and then for a rate-me prompt. UpdateSlider writes the tag labels, remaps the progress onto 0..1
 * with a floor of MIN_FILL, and animates the image fill up to that value. OnSliderFull is raised
 * when the fill equals exactly 1.
 */
using System.Collections;
using Foundation;
using Happy.Extensions;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;
using System;
using System.Collections.Generic;
using Happy.Localization;
using Crashers.GameStates;
using Feedback = Happy.Feedback_.Feedback;

namespace Crashers {
	public class UI_ArenaSlider : MonoBehaviour {

		private const float MIN_FILL = 0.02f;

		public event Action OnSliderFull = () => { };

		[Inject] private ITimeProvider TimeProvider;
		[Inject] private UserAccount UserAccount;
		[SerializeField] private float FillSpeed = 0.5f;
		[Inject] private IPopupSystem PopupSystem;
		[Inject] private IHappyMessengerHub MessageHub;
		[SerializeField] private LocalizedText Description;
		[SerializeField] private HappyDuochromeImage SliderImage;
		[SerializeField] private HappyText[] TxtSliderTags;

		/// <summary>
		/// Set by Setup and used as the top of the remap range, so Setup must run before
		/// UpdateSlider.
		/// </summary>
		private int MaxSliderProgress;
		public float Value { get { return SliderImage.fillAmount; } }

		private UI_RateMe RateMe;

		[PostInject]
		public void Init() {
			RateMe = new UI_RateMe(PopupSystem, UserAccount, MessageHub);
		}

		public void Setup(int maxSliderProgress) {
			MaxSliderProgress = maxSliderProgress;
			CheckLevelClaim();
		}

		private void CheckLevelClaim() {
			if(UserAccount.ExperienceData.LevelCanClaim && !TutorialEntry.IsAnyTutorialRunning()) {
				PopupSystem.ShowPopup<GameStateId>("PlayerLevelup", GameStateId.Menu, null,
				() => {
					ResetSliderIfFull();
					ShowRateMe();
				});
			}
		}

		public void ShowRateMe() {
			StartCoroutine(FrameDelayHack_RateMe());
		}

		/// <summary>
		/// Waits one frame before asking whether to show the rate-me dialogue.
		/// </summary>
		IEnumerator FrameDelayHack_RateMe() {
			yield return null;
			if(RateMe.ShouldShowRateMe(0)) {
				RateMe.ShowRateMeDialogue();
			}
		}

		public void UpdateSlider(int[] sliderTags, int ladderProgress) {
			for(int i = 0; i < TxtSliderTags.Length; i++) {
				// sliderTags needs at least as many entries as there are tag labels.
				TxtSliderTags[i].text = sliderTags[i].ToString();
			}

			// Progress is remapped from 0..MaxSliderProgress onto 0..1 and then raised to at least
			// MIN_FILL, so zero progress still shows a sliver.
			float fillValue = ((float)ladderProgress).Remap(0, MaxSliderProgress, 0, 1);

			fillValue = Math.Max(MIN_FILL, fillValue);
			TaskManager.StartRoutine(Co_UpdateSliderValue(fillValue));
		}

		private IEnumerator Co_UpdateSliderValue(float newValue) {

			// The fill only grows. A target below the current fill skips the loop and snaps down
			// at once, and the assignment after the loop corrects the overshoot of the last step.
			while( SliderImage.fillAmount < newValue) {
				SliderImage.fillAmount += TimeProvider.DeltaTime * FillSpeed;
				yield return null;
			}

			SliderImage.fillAmount = newValue;

			ResetSliderIfFull();
			
		}

		private void ResetSliderIfFull() {
			// Exact comparison: only a target of exactly 1, or a fill already at 1, raises
			// OnSliderFull.
			if(SliderImage.fillAmount == 1) {
				OnSliderFull();
			}
		}
	}
}
