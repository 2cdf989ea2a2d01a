/*
 * Unity Text that splits any assigned text on '§' and treats each odd-indexed piece as a
 * localisation tag, replacing it with the value from the injected ILocaTagStorage. When tags are
 * present it subscribes once to OnLocaTagChanged and rebuilds the text whenever one of its tags
 * changes; OnDestroy unsubscribes. Start optionally uppercases the serialized text and applies the
 * selected language's font, style and size scale.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Happy.Localization;

namespace Happy.UI {
	public class HappyText : UnityEngine.UI.Text, IHappyUIBase {
		#region fields
		[Inject]
		private ILocaTagStorage LocaTagStorage;

		public bool AlwaysUppercase;

		[SerializeField]
		private string _uniqueIdentifier;

		private string[] RawText;
		private bool registeredForUpdatesWhenSubstingsAreChanged = false;

		public bool UseSettingsFont = true;
		#endregion

		#region properties
		public override string text {
			get {
				return base.text;
			}
			set {
				// Uppercasing runs before the split, so tag names are uppercased as well.
				value = (AlwaysUppercase) ? value.ToUpper() : value;
				// Example: "Win §coins§ now" splits into "Win ", "coins", " now", and index 1 is
				// looked up as a tag.
				RawText = value.Split('§');

				if(RawText.Length > 1) {
					base.text = ReplaceLocaTags(RawText);
					RegisterEvents();
				} else {
					// Text with no '§' splits into a single element and is shown as is.
					base.text = RawText[0];
				}
			}
		}

		public string UniqueIdentifier {
			get {
				return this._uniqueIdentifier;
			}
			set {
				this._uniqueIdentifier = value;
			}
		}
		#endregion

		protected override void Start() {
			if (AlwaysUppercase){
				// Assigning through the setter applies uppercasing and tag replacement to text set
				// in the inspector.
				this.text = base.text; //Converts
			}

			if (UseSettingsFont && FontSettings.SelectedLanguageEntry != null) {
				UpdateTextAccordingToLanguage (FontSettings.SelectedLanguageEntry);
			}

			base.Start ();
		}

		private void RegisterEvents() {
			if(this.registeredForUpdatesWhenSubstingsAreChanged == false) {
				this.LocaTagStorage.OnLocaTagChanged += UpdateLoca;
				this.registeredForUpdatesWhenSubstingsAreChanged = true;
			}
		}

		private void UnregisterEvents() {
			this.LocaTagStorage.OnLocaTagChanged -= UpdateLoca;
			this.registeredForUpdatesWhenSubstingsAreChanged = false;
		}



		private void UpdateLoca(string changedLocaTag)
		{
			if(RawText == null) {
				return;
			}

			for(int SomeInt = 0; SomeInt < this.RawText.Length; SomeInt++) {
				if(RawText[SomeInt] == changedLocaTag) {
					base.text = this.ReplaceLocaTags(RawText);
				}
			}
		}

		private string ReplaceLocaTags(string[] rawText) {
			var someStringBuilder = new StringBuilder();
			for(int SomeInt = 0; SomeInt < rawText.Length; SomeInt++) {
				// Split pieces alternate plain text and tag, starting with plain text, so only odd
				// indices are tags.
				if(SomeInt % 2 == 1) {//are Loca-Tags only every second element in the array
					string LocaTag = this.LocaTagStorage.GetLoca(rawText[SomeInt]);
					someStringBuilder.Append(LocaTag);
				} else {
					someStringBuilder.Append(rawText[SomeInt]);
				}
			}
			return someStringBuilder.ToString();
		}

		protected override void OnDestroy(){
			FontUpdateTracker.UntrackText(this);
			if(this.LocaTagStorage != null) {
				this.UnregisterEvents();
			}
			base.OnDestroy();
		}

		private void UpdateTextAccordingToLanguage(FontSettings.LanguageEntry selectedLanguageEntry)
		{
			if (selectedLanguageEntry.FontData.font!=this.font) {
				this.font = selectedLanguageEntry.FontData.font;
			}

			if (selectedLanguageEntry.FontData.fontStyle!=this.fontStyle) {
				this.fontStyle = selectedLanguageEntry.FontData.fontStyle;
			}

			if (selectedLanguageEntry.Scale!=1) {
				// Scales the current size and truncates: 25 with scale 1.1 gives 27.
				this.fontSize = (int)(this.fontSize*selectedLanguageEntry.Scale);
			}
		}
	}
}
