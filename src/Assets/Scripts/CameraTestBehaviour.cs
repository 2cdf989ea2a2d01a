using UnityEngine;

public class CameraTestBehaviour : MonoBehaviour
{

    public Transform _lookAtTarget;
    // Use this for initialization
    void Start () {
       
	}
	
	// Update is called once per frame
	void Update () {
        // Copies only position, every frame; this object's rotation is left untouched.
        transform.position = _lookAtTarget.position;
    }
}
