/*
 * Sets the text id of one critic quote and of one critic name at the same index in two parallel
 * lists; the index must be valid for both lists.
 */
using System.Collections.Generic;
using Happy.Localization;
using UnityEngine;

namespace Crashers {
	public class UI_CrashCritics : MonoBehaviour {
		public List<LocalizedText> CriticTexts;
		public List<LocalizedText> CriticNames;

		public void SetCritic(string newText, string newName, int index) {
			CriticTexts[ index ].TextID = newText;
			CriticNames[ index ].TextID = newName;
		}
	}
}
