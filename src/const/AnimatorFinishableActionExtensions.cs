/*
 * Each method builds a main-thread Foundation.Task whose finishable action is handed to the
 * animator's first StateEnteredFinishableAction with a matching id; that task completes when the
 * action finishes. One variant sets a bool parameter as the task's work, and the other runs empty
 * work.
 */
using Crashers;
using Foundation;
using UnityEngine;

/// <summary>
/// Tasks that wait until an animator has entered the state whose StateEnteredFinishableAction has the given id.
/// </summary>
public static class AnimatorFinishableActionExtensions
{
    public static Task SetBoolAndWaitForFinishableAction(this Animator animator, string parameter, bool value, string stateId)
    {
        // The action is attached while the task is built, before Start runs the SetBool, so the
        // state already holds it when the parameter change takes effect.
        Task task = new Task(() => animator.SetBool(parameter, value), AttachFinishableAction(animator, stateId), TaskStrategy.MainThread);
        task.Start();
        return task;
    }

    public static Task WaitForFinishableAction(this Animator animator, string stateId)
    {
        Task task = new Task(() => { }, AttachFinishableAction(animator, stateId), TaskStrategy.MainThread);
        task.Start();
        return task;
    }

    // without such a state the task does not wait
    private static FinishableAction AttachFinishableAction(Animator animator, string stateId)
    {
        foreach (StateEnteredFinishableAction state in animator.GetBehaviours<StateEnteredFinishableAction>())
        {
            if (state.Id == stateId)
            {
                FinishableAction finishableAction = new FinishableAction();
                // This replaces any action the state held before.
                state.FinishableAction = finishableAction;
                return finishableAction;
            }
        }
        Debug.LogWarning("StateEnteredFinishableAction with id '" + stateId + "' missing on animator " + animator.name);
        return null;
    }
}
