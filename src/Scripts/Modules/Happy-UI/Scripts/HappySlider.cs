/*
 * Unity Slider that also carries a serialized unique identifier string, exposed through
 * IHappyUIBase's UniqueIdentifier property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Happy.UI {
	public class HappySlider : UnityEngine.UI.Slider, IHappyUIBase {
		#region fields
		[SerializeField]
		private string _uniqueIdentifier;
		#endregion

		#region properties
		public string UniqueIdentifier {
			get {
				return this._uniqueIdentifier;
			}
			set {
				this._uniqueIdentifier = value;
			}
		}
		#endregion

	}
}
