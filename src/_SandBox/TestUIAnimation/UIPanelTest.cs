using UnityEngine;

public class UIPanelTest : MonoBehaviour {
    public Animator Animator;
    public bool start;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Writes "In" every frame to mirror start.
        if(start == true)
        {
            Animator.SetBool("In", true);
        }
        if (start == false)
        {
            Animator.SetBool("In", false);
        }
    }
}
