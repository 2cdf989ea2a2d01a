/*
 * A state machine behaviour that only holds a list of Animation components.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeAnimationSpeed : StateMachineBehaviour
{
    public List<Animation> ControlledAnimations;
}
