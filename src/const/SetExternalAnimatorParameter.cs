using UnityEngine;

/// <summary>
/// This class provides the ability to set a parameter in another's game object's animator controller.
/// The other animator is stored in the gameobject's ExternalAnimatorDictionary component (runtime created)
/// </summary>
public class SetExternalAnimatorParameter : StateMachineBehaviour
{
    /// <summary>
    /// None is the default value (0). The switch in SetExternalValue has no case for it, so nothing
    /// is set.
    /// </summary>
    public enum AnimatorParameterType
    {
        None = 0,
        Boolean = 1,
        Float = 2,
        Integer = 3,
        Trigger = 4
    }

    /// <summary>
    /// Never is the default value (0), so the behaviour does nothing until a timing is chosen.
    /// </summary>
    public enum StateTiming
    {
        Never = 0,
        OnStateEnter = 1,
        OnStateExit = 2,
        OnStateIK = 3,
        OnStateMachineEnter = 4,
        OnStateMachineExit = 5,
        OnStateMove = 6,
        OnStateUpdate = 7
    }

    /// <summary>
    /// Only one timing applies. Each override below compares against this single value.
    /// </summary>
    public StateTiming WhenToSetParameter;
    public string ExternalAnimatorId;
    public AnimatorParameterType ParameterType;
    public string ParameterName;
    public bool BoolValueToSet;
    public float FloatValueToSet;
    public int IntegerToSet;

    /// <summary>
    /// Filled on the first lookup and never cleared, so later calls reuse the first dictionary
    /// found. A null result is looked up again on the next call.
    /// </summary>
    private ExternalAnimatorDictionary CachedAnimatorDictionary;

    private ExternalAnimatorDictionary GetAnimatorDictionary(Animator animator)
    {
        if (CachedAnimatorDictionary == null)
        {
            CachedAnimatorDictionary = animator.gameObject.GetComponent<ExternalAnimatorDictionary>();
        }

        return CachedAnimatorDictionary;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (WhenToSetParameter == StateTiming.OnStateEnter)
        {
            SetExternalValue(animator); // animator in this context is animator on this gameobject
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (WhenToSetParameter == StateTiming.OnStateExit)
        {
            SetExternalValue(animator); // animator in this context is animator on this gameobject
        }
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (WhenToSetParameter == StateTiming.OnStateIK)
        {
            SetExternalValue(animator); // animator in this context is animator on this gameobject
        }
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (WhenToSetParameter == StateTiming.OnStateMachineEnter)
        {
            SetExternalValue(animator); // animator in this context is animator on this gameobject
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (WhenToSetParameter == StateTiming.OnStateMachineExit)
        {
            SetExternalValue(animator); // animator in this context is animator on this gameobject
        }
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (WhenToSetParameter == StateTiming.OnStateMove)
        {
            SetExternalValue(animator); // animator in this context is animator on this gameobject
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // OnStateUpdate runs every frame while the state is active, so the parameter is written
        // every frame. With Trigger it is set again each frame.
        if (WhenToSetParameter == StateTiming.OnStateUpdate)
        {
            SetExternalValue(animator); // animator in this context is animator on this gameobject
        }
    }

    /// <summary>
    /// Looks up the other animator by ExternalAnimatorId and writes one parameter to it. A missing
    /// dictionary is reported as an error. A missing animator is skipped without any report.
    /// </summary>
    private void SetExternalValue(Animator animator)
    {
        var dictionary = GetAnimatorDictionary(animator); // animator in this context is animator on this gameobject


        if (dictionary == null)
        {
            Happy.Feedback_.Feedback.Error("ExternalAnimator", animator.gameObject, "ExternalAnimatorDictionary-Object missing on gameObject '" + animator.gameObject.name + "'");
            return;
        }

        Animator externalAnimator = dictionary.GetAnimator(ExternalAnimatorId);

        if (externalAnimator == null)
        {
            return;
        }


        // ParameterType None matches no case and sets nothing.
        switch (ParameterType)
        {
            case AnimatorParameterType.Boolean:
                SetAnimatorBoolean(externalAnimator, ParameterName, BoolValueToSet);
                break;

            case AnimatorParameterType.Float:
                SetAnimatorFloat(externalAnimator, ParameterName, FloatValueToSet);
                break;

            case AnimatorParameterType.Integer:
                SetAnimatorInteger(externalAnimator, ParameterName, IntegerToSet);
                break;

            case AnimatorParameterType.Trigger:
                SetAnimatorTrigger(externalAnimator, ParameterName);
                break;
        }
    }

    /// <summary>
    /// These setters are public and may be called with a null animator, which is ignored.
    /// </summary>
    public void SetAnimatorBoolean(Animator animator, string name, bool value)
    {
        if (animator != null)
        {
            animator.SetBool(name, value);
        }
    }


    public void SetAnimatorFloat(Animator animator, string name, float value)
    {
        if (animator != null)
        {
            animator.SetFloat(name, value);
        }
    }

    public void SetAnimatorInteger(Animator animator, string name, int value)
    {
        if (animator != null)
        {
            animator.SetInteger(name, value);
        }
    }

    public void SetAnimatorTrigger(Animator animator, string name)
    {
        if (animator != null)
        {
            animator.SetTrigger(name);
        }
    }
}
