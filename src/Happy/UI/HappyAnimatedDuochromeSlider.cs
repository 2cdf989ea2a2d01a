using UnityEngine;

namespace Happy.UI {
	/// <summary>
	/// A bar over a duochrome image: a new Value fills the image to it over AnimationTime seconds (the fill moves at
	/// a whole bar per AnimationTime).
	/// </summary>
	public class HappyAnimatedDuochromeSlider : MonoBehaviour {
		#region fields
		[SerializeField]
		private HappyDuochromeImage _image;

		public float AnimationTime = 0.3f;

		private float TargetValue;
		#endregion

		#region properties
		public HappyDuochromeImage Image {
			get {
				return this._image;
			}
		}

		public float Value {
			set {
				this.TargetValue = Mathf.Clamp01(value);
				if(this.AnimationTime <= 0f) {
					this._image.fillAmount = this.TargetValue;
				}
			}
		}
		#endregion

		#region unity
		private void Awake() {
			this.TargetValue = this._image.fillAmount;
		}

		private void Update() {
			float fill = this._image.fillAmount;
			float step = Time.deltaTime / this.AnimationTime;
			if(fill < this.TargetValue) {
				this._image.fillAmount = Mathf.Min(fill + step, this.TargetValue);
			} else if(fill > this.TargetValue) {
				this._image.fillAmount = Mathf.Max(fill - step, this.TargetValue);
			}
		}
		#endregion
	}
}
