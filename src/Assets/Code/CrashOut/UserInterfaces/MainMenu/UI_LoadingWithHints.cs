/*
 * Shows a loading screen with a random localized hint and a random image. Update adds up elapsed
 * time, and PrepareHide returns a coroutine-backed task that finishes only after the screen has
 * been shown longer than MinimalDisplayTime. Callers await that task before calling Hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Happy.Localization;
using Foundation;
using Happy.UI;

namespace Crashers
{
	public class UI_LoadingWithHints : UIScreen
	{
		/// <summary>
		/// These are the numbers of hint keys and image ids available, numbered from 1.
		/// </summary>
		private const int HINT_COUNT = 24;
		private const int IMAGE_COUNT = 16;
		private const string HINT_LOCANAMEBASE = "Loading_Hint";
		private const string IMAGE_NAMEBASE = "LoadingTip";

		[Header("References")]
		public LocalizedText HintLabel;

		public HappySpriteSelector loadingImages;

		[Header("Tweakables")]
		public float MinimalDisplayTime = 0.8f;
		
		private float CurrentDisplayTime;

		#region Unity_Callbacks

		void Update()
		{
			CurrentDisplayTime += Time.deltaTime;
		}

		#endregion Unity_Callbacks

		#region Public_Callbacks

		public override void Show()
		{
			string hintId = GetRandomHintId();
			if (hintId != null)
			{
				HintLabel.SetTextId(hintId);
			}

			string imageId = GetRandomImageId();
			if (imageId != null)
			{
				loadingImages.IconId = imageId;
			}

			base.Show();
		}

		private string GetRandomHintId()
		{
			// With int arguments, Random.Range excludes the maximum, so 0 to 23 plus one yields
			// "Loading_Hint1" through "Loading_Hint24".
			int randomIndex = UnityEngine.Random.Range(0, HINT_COUNT) + 1;
			string currentHintId = HINT_LOCANAMEBASE + randomIndex.ToString();
			return currentHintId;
		}

		private string GetRandomImageId()
		{
			int randomIndex = UnityEngine.Random.Range(0, IMAGE_COUNT) + 1;
			string currentImageId = IMAGE_NAMEBASE + randomIndex.ToString();
			return currentImageId;
		}

		public Task PrepareHide()
		{
			return Task.StartCoroutineAsTask(Co_PrepareHide(), string.Empty);
		}

		IEnumerator Co_PrepareHide()
		{
			// Waits one frame at a time while elapsed time is at or below the minimum. With 0.8, a
			// frame landing exactly on 0.8 still waits.
			while(CurrentDisplayTime <= MinimalDisplayTime)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		public override Task Hide()
		{
			return base.Hide();
		}

		#endregion Public_Callbacks
	}
}
