/*
 * Panel component holding an Animator reference assigned in the inspector.
 */
using UnityEngine;

namespace Crashers
{
	class UIPanel : MonoBehaviour
	{
		[SerializeField]
		Animator Animator;
	}
}
