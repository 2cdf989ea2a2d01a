/*
 * When this animator state exits, raises the exit event of the active story overlay, if one is
 * set.
 */
using UnityEngine;

public class StoryOverlayOut : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Crashers.StoryOverlay.TriggerOverlayExit();
    }
}
