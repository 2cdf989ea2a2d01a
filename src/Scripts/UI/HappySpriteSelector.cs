/*
 * Shows the sprite for an icon Id on a HappyImage, looking it up in a HappySpriteDictionary.
 * Setting IconId swaps the sprite at once when no Animator is assigned; otherwise a coroutine
 * plays the hide animation, swaps, then plays the show animation. Ids set during a transition only
 * replace _NextIconId, and the coroutine starts again if one is waiting, so the latest request
 * wins. SetIcon also resizes the image to the sprite's texture size or restores the size cached
 * before the first resize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Happy.UI {
	using Foundation;

	public abstract class HappySpriteSelectorBase : MonoBehaviour {
		#region properties
		public abstract string IconId { get; set; }
		#endregion

	}

	public class HappySpriteSelector : HappySpriteSelectorBase {
		#region fields
		public HappySpriteDictionary IconDictionary;

		[UnityEngine.Serialization.FormerlySerializedAs("UseSpriteWidth")]
		public bool UseSpriteSize = true;

		public HappyImage Image;
		public Animator IconTransition;

		private bool HasCachedSpriteSize = false;
		private Vector2 CachedSpriteSize;

		private Happy.Coroutines.Coroutine TransitionRoutine = null;
		private string _NextIconId;
		[SerializeField,HideInInspector]
		private string _IconId = string.Empty;
		#endregion


		#region unity
		private void Start() {
			this.Image.sprite = this.IconDictionary.GetSpriteOrNull(this.IconId);
		}
		#endregion

		#region properties
		public override string IconId {
			get {
				// Returns the pending Id so a caller reads back what it asked for before the
				// transition finishes.
				if(this._NextIconId != null) {
					return this._NextIconId;
				}
				return this._IconId;
			}
			set {
				// Skips only when nothing is pending and the Id is unchanged; during a transition,
				// setting the current Id again still queues it.
				if(this._NextIconId == null && value == this._IconId) {
					return;
				}
				this._NextIconId = value;

				if(this.TransitionRoutine != null) {
					return;
				}

				if(this.IconTransition == null) {
					this.SetInstant(value);
					return;
				}

				this.TransitionRoutine = (TaskManager.StartRoutine(this.Co_PlayIconTransition(), string.Empty));
			}
		}
		#endregion

		#region public
		public void SetInstant(string iconId) {
			// Unity's overloaded null check catches a destroyed selector as well as a missing
			// image.
			if(this != null && this.Image != null) {
				this.SetIcon(iconId);
				return;
			}
		}

		private void SetSpriteSize (Vector2 newSize) {
			// Caches the image size before the first change so later sprites can return to it.
			if (!this.HasCachedSpriteSize) {
				this.HasCachedSpriteSize = true;
				this.CachedSpriteSize = (this.Image.transform as RectTransform).sizeDelta;
			}
			(this.Image.transform as RectTransform).sizeDelta = newSize;
		}

		private void SetIcon(string iconId) {
			this._IconId = iconId;
			Sprite icon = null;
			bool HasSprite = false;
			HasSprite = this.IconDictionary.TryGetSprite(this._IconId, out icon);
			this.Image.sprite = icon;
			if (icon != null) {
				if(this.UseSpriteSize) {
					this.SetSpriteSize (new Vector2(icon.textureRect.width, icon.textureRect.height));
				}
				else if (this.HasCachedSpriteSize) {
					this.SetSpriteSize (this.CachedSpriteSize);
				}
			} else if (HasSprite) {
				this.SetSpriteSize (new Vector2(0, 0));
			}
		}

		private System.Collections.IEnumerator Co_PlayIconTransition() {
			yield return this.IconTransition.SetBoolAndWaitForFinishableAction("In", false, "Hidden").WaitInCoroutine();
			this.SetIcon(this._NextIconId);
			// Cleared right after the swap, so an Id set during the show animation queues another
			// round.
			this._NextIconId = null;
			yield return this.IconTransition.SetBoolAndWaitForFinishableAction("In", true, "Shown").WaitInCoroutine();

			this.TransitionRoutine = null;
			if(this._NextIconId != null) {
				this.TransitionRoutine = (TaskManager.StartRoutine(this.Co_PlayIconTransition(), string.Empty));
			}
		}

		public bool IconAvailable(string iconId) {
			Sprite icon = null;
			bool HasSprite = IconDictionary.TryGetSprite(iconId, out icon);
			return HasSprite;
		}
		#endregion
	}
}
