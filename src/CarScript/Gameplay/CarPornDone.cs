using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// Sits on the car porn state of a car's intro Animator: when the intro has played through (the state is left),
    /// it finishes the action of the task that plays it (CarAnimationController.PlayCarPornAnimation).
    /// </summary>
    public class CarPornDone : StateMachineBehaviour
    {
        public FinishableAction FinishableAction;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (FinishableAction != null)
            {
                FinishableAction.OnFinish();
            }
        }
    }
}
