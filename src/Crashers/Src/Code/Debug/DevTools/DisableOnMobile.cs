using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Disable certain Components when running on a mobile platform (android/ios)
/// </summary>
public class DisableOnMobile : MonoBehaviour
{
    /// <summary>
    /// Components to disable on mobile platform
    /// </summary>
    public List<Behaviour> Components = new List<Behaviour>();

    /// <summary>
    /// Runs once, on Awake. Components enabled again later stay enabled, and entries must not be
    /// null.
    /// </summary>
    private void Awake()
    {
        if (Application.isMobilePlatform)
        {
            foreach (Behaviour component in Components)
            {
                component.enabled = false;
            }
        }
    }
}
