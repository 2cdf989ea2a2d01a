/*
 * Pushes this object's Rigidbody along world +Z by _force whenever AddForce is called.
 */
using UnityEngine;

public class CarCrashTest : MonoBehaviour {

    public float _force = 15000f;
    // Use this for initialization
    void Start ()
    {
    }
	
	public void AddForce()
    {
        Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();
        rb.AddForce(new Vector3(0f, 0f, _force));
    }
}
