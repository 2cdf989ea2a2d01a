using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits beside an Animator and names other animators by id (AnimatorIds[i] names Animators[i]), so that the
/// animator's state machine behaviours (SetExternalAnimatorParameter) and the screens can reach them.
/// </summary>
public class ExternalAnimatorDictionary : MonoBehaviour
{
    public List<string> AnimatorIds = new List<string>();
    public List<Animator> Animators = new List<Animator>();

    public Animator GetAnimator(string id)
    {
        int index = AnimatorIds.IndexOf(id);
        if (index < 0 || index >= Animators.Count)
        {
            Happy.Feedback_.Feedback.Warning("ExternalAnimator", "No animator with id '" + id + "' on '" + gameObject.name + "'");
            return null;
        }
        return Animators[index];
    }
}
