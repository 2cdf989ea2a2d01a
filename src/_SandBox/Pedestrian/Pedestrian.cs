using UnityEngine;

public class Pedestrian : MonoBehaviour {
    public GameObject deathEffect, pedestrianMesh;
    

	// Use this for initialization
	void Start ()
    {
       
    }
	
	// Update is called once per frame
	void Update () {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        // Any trigger contact kills. The effect follows the other object, and both are destroyed
        // after two seconds.
        deathEffect.SetActive(true);
        deathEffect.transform.parent = other.gameObject.transform;
        pedestrianMesh.SetActive(false);
        Destroy(deathEffect.gameObject, 2f);
        Destroy(this.gameObject, 2f);
    }
}
