// Stand-in for Unity (UnityEngine.UI): Toggle (a click on an active, interactable toggle flips isOn) and ToggleGroup
// (one toggle on at a time; with allowSwitchOff off, the last one on stays on).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		protected Toggle() { }

		public ToggleGroup group
		{
			get { return m_Group; }
			set { SetToggleGroup(value, true); }
		}

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		// As Unity: in a group that allows no switching off, the last toggle on stays on; turning one on turns the
		// others of the group off. The callback is sent each time the value is set to a new one.
		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this);
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		[NonSerialized] readonly List<Toggle> toggles = new List<Toggle>();

		protected ToggleGroup() { }

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void NotifyToggleOn(Toggle toggle)
		{
			if (!toggles.Contains(toggle)) throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
			foreach (Toggle t in toggles.ToArray())
				if (t != toggle) t.isOn = false;
		}

		public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }
		public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
	}
}
