using System;
using System.Collections;
using System.Collections.Generic;
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Asks RootGameStateMachine to go to a state of whichever nested state machine runs on TStateId, or to show a
	/// popup in that state. RootGameStateMachine calls Done() once the change is complete; a publisher may wait for
	/// that with WaitForSuccess().
	/// </summary>
	public class GotoGSMState<TStateId> : HappyMessageBase where TStateId : IConvertible
	{
		public TStateId TargetState { get; private set; }

		/// <summary>Push the target state on the back stack that GotoLastGSMState goes back through.</summary>
		public bool IsTracked { get; private set; }

		/// <summary>Clear the back stack.</summary>
		public bool ResetBackTracker { get; private set; }

		/// <summary>States pushed on the (cleared) back stack after the change, bottom first.</summary>
		public List<object> OverrideStack { get; private set; }

		/// <summary>A loading screen to show while changing to a state of another state machine.</summary>
		public LoadingScreenId LoadingScreenId { get; private set; }

		/// <summary>A popup to show in the target state (if it is the current one) instead of changing state.</summary>
		public PopupRequest PopupRequest { get; private set; }

		/// <summary>With a popup request: go to the target state first, then show the popup there.</summary>
		public bool ForceStateChangeForPopup { get; set; }

		public bool IsDone { get; private set; }

		public GotoGSMState(object sender, TStateId targetState, bool isTracked = true, bool resetBackTracker = false)
			: this(sender, targetState, LoadingScreenId.None, isTracked, resetBackTracker)
		{
		}

		public GotoGSMState(object sender, TStateId targetState, LoadingScreenId loadingScreenId, bool isTracked = true, bool resetBackTracker = false)
			: base(sender)
		{
			TargetState = targetState;
			LoadingScreenId = loadingScreenId;
			IsTracked = isTracked;
			ResetBackTracker = resetBackTracker;
		}

		public GotoGSMState(object sender, TStateId targetState, List<object> overrideStack)
			: this(sender, targetState, LoadingScreenId.None, false, true)
		{
			OverrideStack = overrideStack;
		}

		public GotoGSMState(object sender, TStateId targetState, PopupRequest popupRequest, bool isTracked, bool resetBackTracker)
			: this(sender, targetState, LoadingScreenId.None, isTracked, resetBackTracker)
		{
			PopupRequest = popupRequest;
		}

		public void Done()
		{
			IsDone = true;
		}

		public IEnumerator WaitForSuccess()
		{
			while (!IsDone)
			{
				yield return null;
			}
		}
	}
}
