/*
 * On entering its animator state, sets the whole Animator's speed to overrideSpeed (default 1).
 */
using UnityEngine;

namespace Crashers
{
    public class SetAnimatorSpeed : StateMachineBehaviour
    {
        public float overrideSpeed = 1f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.speed = overrideSpeed;
        }
    }
}
