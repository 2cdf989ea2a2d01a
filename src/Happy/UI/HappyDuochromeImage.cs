using UnityEngine;

namespace Happy.UI {
	/// <summary>
	/// An image drawn in two colours: ColorA for its filled part, ColorB for the rest (bars and sliders).
	/// </summary>
	public class HappyDuochromeImage : HappyImage {
		#region fields
		[SerializeField]
		private Color _colorA = Color.white;

		[SerializeField]
		private Color _colorB = Color.white;
		#endregion

		#region properties
		public Color ColorA {
			get {
				return this._colorA;
			}
			set {
				this._colorA = value;
				this.SetVerticesDirty();
			}
		}

		public Color ColorB {
			get {
				return this._colorB;
			}
			set {
				this._colorB = value;
				this.SetVerticesDirty();
			}
		}
		#endregion
	}
}
