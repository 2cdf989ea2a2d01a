/*
 * Wraps Unity's Debug.Log in a public method on a component.
 */
using UnityEngine;

public class DebugLog_Fraction : MonoBehaviour {

    public void Log(string message){
        Debug.Log(message);
    }

}
