/*
 * Base popup for sharing a result. It picks one of a fixed set of JPEG files from streaming assets
 * by the serialized image type. It fills the headline and description from localization ids unless
 * a subclass has set them. It then passes text and image to Android's share chooser through the
 * Java bridge. The share-result callbacks and the focus handler re-enable the CanvasGroup,
 * restoring input once the share flow ends.
 */
using Happy;
using Happy.Localization;
using Happy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Happy.Feedback_;
using Facebook.Unity;


namespace Crashers
{
	public class UIPopupSharable : UIPopupBase 
	{
		private const string WRECKED_SUFFIX = "_wrecked";
		/// <summary>
		/// File names per image type, keyed by the ImageType names and read only through
		/// ShareImageName.
		/// </summary>
		private Dictionary<string, string> ImageUrls = new Dictionary<string, string>
		{
            {"Default", "FB-Crashers-SingleImage-DEFAULT.jpg"},
			{"RankUp", "FB-Crashers-Share-RankUp.jpg"},
			{"MPLadderWin", "FB-Crashers-Share-MPLadderWin.jpg"},
			{"SpecialRace", "FB-Crashers-Share-SpecialRace.jpg"},
			{"MaxZoneOwnership", "FB-Crashers-Share-MaxZoneOwnership.jpg"}
		};

		public enum ImageType
		{
			Default,
			RankUp,
			MPLadderWin,
			SpecialRace,
            MaxZoneOwnership
		}

		[SerializeField]
		private ImageType _shareImageUrl;

		[Inject]
		GameSparksUtil GameSparksUtil;
		[Inject]
		private ILocalizationService LocalizationService;

		public string ShareTitleLocId;
		public string ShareDescLocId;

		private string ShareHeadline = string.Empty;
		private string ShareDescription = string.Empty;
		private string ShareURL = string.Empty;

		private string ShareImageName
		{
			get
			{
				// Any value without its own case, including Default, falls back to the default
				// image.
				switch(_shareImageUrl)
				{
				case ImageType.RankUp:
					return ImageUrls["RankUp"];
				case ImageType.MPLadderWin:
					return ImageUrls["MPLadderWin"];
				case ImageType.SpecialRace:
					return ImageUrls["SpecialRace"];
				case ImageType.MaxZoneOwnership:
					return ImageUrls["MaxZoneOwnership"];
				default:
					return ImageUrls["Default"];
				}
			}
		}

		/// <summary>
		/// Share-result callback that restores input and closes the popup.
		/// </summary>
		private void closeMenu(IShareResult result)
		{
			CanvasGroup.interactable = true;
			Close();
		}

		/// <summary>
		/// Share-result callback that restores input but leaves the popup open.
		/// </summary>
		private void unlockButtons(IShareResult result)
		{
			CanvasGroup.interactable = true;
		}

		private void OnApplicationFocus(bool hasFocus)
		{
			// Unity calls this whenever the app gains or loses focus. Regaining focus re-enables
			// input after the user returns from the share sheet.
			if (hasFocus)
			{
				CanvasGroup.interactable = true;
			}
		}

		public void Share()
		{
			// If either text is empty, both are reloaded from the localization ids, which
			// overwrites a value a subclass set for the other one.
			if (ShareHeadline == string.Empty || ShareDescription == string.Empty)
			{
				ShareHeadline = LocalizationService.GetLocalizedText(ShareTitleLocId);
				ShareDescription = LocalizationService.GetLocalizedText(ShareDescLocId);
			}

			var imagePath = GetStreamingAssetsPath.GetPath(ShareImageName);

			Share(ShareDescription, imagePath, ShareURL, ShareHeadline);
		}

		public void SetShareHeadline(string headline)
		{
			ShareHeadline = headline;
		}

		public void SetShareDescription(string description)
		{
			ShareDescription = description;
		}


        /// <summary>
        /// Builds an ACTION_SEND intent with shareText as EXTRA_TEXT and the image as an
        /// EXTRA_STREAM content URI, then starts the system chooser titled with subject. It relies
        /// on AndroidJavaClass and AndroidJavaObject, so it only works in an Android player.
        /// </summary>
        public void Share(string shareText, string imagePath, string url, string subject = "")
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject unityActivity = intentClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject context = unityActivity.Call<AndroidJavaObject>("getApplicationContext");
            // FileProvider authority; getUriForFile requires it to match a provider declared in
            // the app manifest.
            string packageName = "com.quavetix.crashers.fileprovider";

            //Create intent for action send
            AndroidJavaClass intentObject = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
            intent.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>("ACTION_SEND"));
            intent.Call<AndroidJavaObject>("putExtra", intentObject.GetStatic<string>("EXTRA_TEXT"), shareText);

            // get Uri
            AndroidJavaObject uriObject = new AndroidJavaObject("java.io.File", imagePath);
            AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider");
            // Passing a content URI from FileProvider instead of a plain file path lets the
            // receiving app read the image.
            AndroidJavaObject imageUri = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", context, packageName, uriObject);

            intent.Call<AndroidJavaObject>("putExtra", intentObject.GetStatic<string>("EXTRA_STREAM"), imageUri);
            intent.Call<AndroidJavaObject>("setType", "image/jpeg");
            AndroidJavaObject chooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intent, subject);
            unityActivity.Call("startActivity", chooser);
        }
	}
}
