/*
 * Makes a list of HappyButtons act as a radio group keyed by each button's Id. Start points every
 * button's OnClickExtension at TriggerToggle, and SetState reaches the same method through an Id
 * lookup. A switch unhighlights all buttons, highlights the chosen one, stores it as active and
 * raises OnStateChanged with its Id. In the editor, OnValidate rejects empty or duplicate Ids, and
 * OnDestroy clears every listener on the buttons' OnClickExtension, including ones added outside
 * this group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Linq;

namespace Happy.UI {
	public class HappyToggleGroup : UIBehaviour {
		#region fields
		[SerializeField]
		private List<HappyButton> Toggles = new List<HappyButton>();
		[SerializeField]
		private ToggleGroupEvent _OnStateChanged = new ToggleGroupEvent();
		private HappyButton ActiveButton;
		#endregion

		#region events
		[Serializable]
		public class ToggleGroupEvent : UnityEvent<string> {};
		#endregion

		protected HappyToggleGroup() {
		}

		#region properties
		public ToggleGroupEvent OnStateChanged {
			get {
				return this._OnStateChanged;
			}
			set {
				this._OnStateChanged = value;
			}
		}

		public string ActiveState {
			get {
				return this.ActiveButton != null ? ActiveButton.Id : null;
			}
		}
		#endregion

		#region unity
		protected override void Start() {
			this.Toggles.ForEach(toggle => toggle.OnClickExtension.AddListener(this.TriggerToggle));
		}
		#endregion

		#region public
		/// <summary>
		/// A null or foreign button throws before any state changes; repeating the active button or
		/// choosing a non-interactable one changes nothing.
		/// </summary>
		private void TriggerToggle(HappyButton button) {
			this.ValidateToggleIsInGroup(button);
			if(button == this.ActiveButton) {
				return;
			}
			if(button.interactable == false) {
				Debug.LogError("Nope!");
				Debug.LogError("Button is on ["+button.gameObject.name + "]");
				return;
			}

			// Clears every toggle, not just the previous active one, so highlights set elsewhere
			// are removed too.
			this.Toggles.ForEach(toggle => toggle.Unhighlight());
			button.Highlight(true);
			this.ActiveButton = button;

			this._OnStateChanged.Invoke(this.ActiveState);
		}

		private void ValidateToggleIsInGroup(HappyButton button) {
			if(button == null|| !this.Toggles.Contains(button)) {
				throw new ArgumentException(String.Format("Button {0} is not part of HappyToggleGroup {1}", button, gameObject));
			}
		}

		/// <summary>
		/// Reads highlight flags rather than ActiveButton, so highlights set outside the group
		/// count.
		/// </summary>
		public bool AnyTogglesOn() {
			return this.Toggles.Find(x => x.IsHighlighted) != null;
		}

		public IEnumerable<HappyButton> ActiveToggles() {
			return this.Toggles.Where(x => x.IsHighlighted);
		}

		/// <summary>
		/// An unknown Id throws in GetButtonWithId; the Id of the active button is a no-op.
		/// </summary>
		public void SetState(string state) {
			HappyButton button = this.GetButtonWithId(state);
			this.TriggerToggle(button);
		}

		private HappyButton GetButtonWithId(string id) {
			HappyButton button = this.Toggles.Find(x => x.Id == id);

			if(button == null) {
				throw new ArgumentException(String.Format("Button with Id '{0}' does not exist! Did you add it to the list?", id, gameObject));
			}
			return button;
		}
		#endregion

		#region private
		protected void OnValidate() {
			this.ValidateButtonId();
		}
		#endregion

		#region private
		private void ValidateButtonId() {
			// Null entries are skipped; the first button with a null or empty Id throws.
			var nullOrEmptyIds = this.Toggles.Find(x => x != null && String.IsNullOrEmpty(x.Id));
			if (nullOrEmptyIds != null)
			{
				throw new ArgumentException(String.Format("Please add unique Id to HappyButton '{0}'", nullOrEmptyIds, nullOrEmptyIds));
			}

			// Grouping by Id: any group holding more than one button means a duplicate.
			var duplicateIds = this.Toggles
				.Where(x => x != null)
				.GroupBy(x => x.Id)
				.Where(g => g.Count() > 1)
				.Select(g => g.Key)
				.ToList();

			if (duplicateIds != null && duplicateIds.Count > 0)
			{
				throw new ArgumentException("HappyButton Ids have to be unique!");
			}
		}

		protected override void OnDestroy() {
			this.Toggles.ForEach(toggle => toggle.OnClickExtension.RemoveAllListeners());
		}
		#endregion
	}
}
