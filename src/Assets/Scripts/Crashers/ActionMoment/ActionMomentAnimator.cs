using UnityEngine;

namespace Crashers
{
	/// <summary>
	/// This class represents the Moment object visual and is used to trigger the Animator.
	/// </summary>
    public class ActionMomentAnimator : MonoBehaviour
    {
		/// <summary>
		/// Holder of the animator component of the GameObject.
		/// </summary>
		[SerializeField] public Animator Animator;
    }
}
