/*
 * Looks up either a target object or its look-at object by a string id, using a list set in the
 * inspector; each lookup returns the entry from the first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TweenTarget
{
    public GameObject _targetObject;
    public GameObject _lookAtObject;
    public string _id;
    }


public class TweenParameterBridge : MonoBehaviour {
    

    [SerializeField]
    List<TweenTarget> _tweenTargets;

    public GameObject GetTargetById(string targetObjectId)
    {
        TweenTarget searchData = _tweenTargets.Find(x => x._id == targetObjectId);
        return searchData._targetObject;
    }

    public GameObject GetLookAtTargetById(string lookAtObjectId)
    {
        TweenTarget searchData = _tweenTargets.Find(x => x._id == lookAtObjectId);
        return searchData._lookAtObject;
    }
}
