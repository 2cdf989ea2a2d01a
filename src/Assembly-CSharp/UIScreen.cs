/*
 * A base for animated screens. Show sets an animator bool to true. Hide clears that bool inside a
 * Task that waits for an animator state behaviour to finish the action it was given. PopupsOpen
 * counts open popups and keeps the canvas group's input locked while any popup is open, and Pause
 * and Unpause change input only when no popup holds it.
 */
using Foundation;
using Happy.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIScreen : UIScreenBase
{
	public Animator MainAnimator;
	public Animator PauseAnimator;
	public CanvasGroup CanvasGroup;
	public List<Canvas> Canvases = new List<Canvas>();
	public int ScreenOrder;
	public float depth = 10f;
	public string ShowUIParameterId = "In";
	
	protected HappyMessageSubscriptionToken popupOpenToken;
	protected HappyMessageSubscriptionToken popupCloseToken;
	public int PopupsOpen;
	
	
	/// <summary>
	/// Each popup open locks input and raises the count.
	/// </summary>
	protected virtual void handlePopupOpen(Crashers.PopupOpenMessage msg){
		LockInput();
		PopupsOpen++;
	}
	
	protected virtual void handlePopupClose(Crashers.PopupClosedMessage msg){
		PopupsOpen--;
		// The count is clamped at zero, so an extra close message cannot drive it negative, and
		// input comes back once no popup is left open.
		if(PopupsOpen<=0){
			PopupsOpen = 0;
			AllowInput();
		}	
	}

	
	public bool IsShown
	{
		get;
		private set;
	}
	
	public virtual void Show()
	{
		MainAnimator.SetBool(ShowUIParameterId, true);
	}
	
	public virtual Task Hide()
	{
		return new Task(Co_Hide());
	}
	
	/// <summary>
	/// A fresh FinishableAction is handed to the animator's StateEnteredFinishableAction, and the
	/// task clears the show bool on the main thread and waits on that action. Without the
	/// behaviour, a warning is logged and the coroutine ends at once, leaving the bool still true.
	/// </summary>
	private IEnumerator Co_Hide()
	{
		Crashers.FinishableAction finishableAction = new Crashers.FinishableAction();
		StateEnteredFinishableAction screenDoneBehaviour = this.MainAnimator.GetBehaviour<StateEnteredFinishableAction>();
		
		if (screenDoneBehaviour != null)
		{
			screenDoneBehaviour.FinishableAction = finishableAction;
			Task hideTask = new Task(() => {
				this.MainAnimator.SetBool(ShowUIParameterId, false);
			}, finishableAction, TaskStrategy.MainThread);
			hideTask.Start();
			yield return hideTask.WaitInCoroutine();
		}
		else
		{
			Debug.LogWarning("StateEnteredFinishableAction missing on MainAnimator of UIScreen '" + gameObject.name + "'");
		}
	}
	
	public virtual void Pause()
	{
		this.PauseAnimator.SetBool(ShowUIParameterId, true);
		// When a popup is open, input is already locked, and Unpause leaves it locked for the
		// popup close handler to release.
		if(this.PopupsOpen <=0 )
		{
			LockInput();
		}
	}
	
	public virtual void Unpause()
	{
		if(this.PopupsOpen <=0 )
		{
			AllowInput();
		}
		this.PauseAnimator.SetBool(ShowUIParameterId, false);
	}
	
	public virtual void LockInput()
	{
		CanvasGroup.interactable = false;
		CanvasGroup.blocksRaycasts = false;
	}
	
	public virtual void AllowInput()
	{
		CanvasGroup.blocksRaycasts = true;
		CanvasGroup.interactable = true;
	}
}
