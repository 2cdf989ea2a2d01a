/*
 * Copies the public strength into the Animator's ShakeStrength float every frame.
 */
using UnityEngine;

public class CameraManualShakeBlend : MonoBehaviour {
	public Animator Animator;
	public float strength;

	void Start () {
	
	}
	void Update () {
		Animator.SetFloat ("ShakeStrength", strength);

	}
}
