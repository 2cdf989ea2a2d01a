/*
 * When the animator enters the state this behaviour is attached to, calls OnFinish on the assigned
 * action if there is one.
 */
using UnityEngine;

public class StateEnteredFinishableAction : StateMachineBehaviour
{
    public Foundation.IFinishableAction FinishableAction;
    public string Id = "DefaultState";
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (FinishableAction != null)
        {
            FinishableAction.OnFinish();
        }
    }
}
