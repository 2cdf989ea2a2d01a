using UnityEngine;

public class TweenPathState : StateMachineBehaviour {


    public string _pathName;
    public string _targetObjectId;

    GoTween tween;

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public  void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GoSpline spline;
        // Builds the spline from _pathName, then closes it so the endless loop wraps from end to
        // start.
        spline = new GoSpline(_pathName,false);
        spline.closePath();

        TweenParameterBridge _tweenBridge = animator.GetComponent<TweenParameterBridge>();

        GameObject targetObject = _tweenBridge.GetTargetById(_targetObjectId);
        // One id selects both objects from the same bridge entry.
        GameObject lookAtTarget = _tweenBridge.GetLookAtTargetById(_targetObjectId);

        // Ten-second lap, repeated forever (-1 iterations), facing lookAtTarget.
        tween = Go.to(targetObject.transform, 10, new GoTweenConfig()
.positionPath(spline, true,GoLookAtType.TargetTransform, lookAtTarget.transform)
.setIterations(-1));
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public  void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Only pauses. Each re-entry creates a new tween.
        tween.pause();
    }
}
