using UnityEngine;

namespace Crashers.UI.DarkWeb {
	/// <summary>
	/// The dark web's first page (DarkWebPages.Overview): the special offers, which UIDarkWeb_Fraction fills from the
	/// timed offers. UI_DarkWeb shows it as one of its pages.
	/// </summary>
	public class UI_DarkWebOverview : MonoBehaviour, IUITab {

		public void Show() {
			gameObject.SetActive(true);
		}

		public void Hide() {
			gameObject.SetActive(false);
		}
	}
}
