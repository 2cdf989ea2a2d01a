/*
 * On any trigger contact, unparents this object, logs the other collider's name and fires the
 * animator's Explode trigger.
 */
using UnityEngine;

public class PowerupInteractableView : MonoBehaviour
{

    public Animator Animator;

    public void OnTriggerEnter(Collider collider)
    {
        gameObject.transform.SetParent(null);
        Debug.LogWarning("Collider: " + collider.name, collider.gameObject);
        Animator.SetTrigger("Explode");
    }
}
