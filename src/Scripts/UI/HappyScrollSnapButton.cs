/*
 * HappyButton with an extra parameterless UnityEvent, OnButtonActivated, that can be wired in the
 * inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Happy.UI {
	public class HappyScrollSnapButton : HappyButton {
		public ScrollSnapButtonActivatedEvent OnButtonActivated;
		[Serializable]
		public class ScrollSnapButtonActivatedEvent : UnityEvent {}
	}
}
