/*
 * Popup with a message and a list of buttons. Init either shows ExplicitMessageId as literal text
 * or assigns MessageId as a localization id, then gives each button's LocalizedText the id at its
 * index. Close strips every button's click listeners before the base close runs.
 */
using Happy;
using Happy.UI;
using Happy.Localization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crashers
{
	public class UIPopupButtonText : UIPopupBase {

		[SerializeField]
		public LocalizedText Message;

		public List<HappyButton>	Buttons;
		public HappyButton			XButton;
		public HappyButton[]		HighlightArrows; // Useful for Tutorials

		public override void Init( PopupInfo popupInfo )
		{
			base.Init( popupInfo );

			if(!string.IsNullOrEmpty(popupInfo.ExplicitMessageId))
			{
				// A non-empty ExplicitMessageId goes straight into the Text component and is not
				// looked up as a localization key.
				Message.gameObject.GetComponent<Text>().text = popupInfo.ExplicitMessageId;
			}
			else
			{
				Message.TextID = popupInfo.MessageId;
			}

			SetupButtons( popupInfo.PopupButtonTextIds );
		}

		private void SetupButtons( List<string> popupButtonTextIds )
		{
			for ( int i = 0; i < Buttons.Count; i++ )
			{
				LocalizedText localizedText = Buttons[i].GetComponentInChildren<LocalizedText>();
				if ( localizedText != null )
				{
					// Buttons without a LocalizedText child are skipped, but the id list still
					// needs an entry for every button index.
					localizedText.TextID = popupButtonTextIds[i];
				}
			}
		}

		public override void Close ()
		{
			Buttons.ForEach((button) => button.onClick.RemoveAllListeners());
			base.Close ();
		}
	}
}
