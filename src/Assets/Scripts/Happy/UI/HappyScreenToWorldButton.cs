/*
 * Turns UI pointer events on this object into hits on 3D world objects. Each down, up and click
 * casts a ray from the main camera through the pointer and reports the hit collider's GameObject
 * through an event. OnPointerDown clears the drag flag, OnDrag may set it, and OnPointerClick then
 * drops one click after a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Crashers{
public class HappyScreenToWorldButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler {

        private bool WasDragged;
        

        /// <summary>
        /// The empty default handler lets each event be invoked without a null check.
        /// </summary>
        public event Action<GameObject> OnPointerDownOverWorldElement = delegate (GameObject affectedGameObject)
        {
            return;
        };

        public event Action<GameObject> OnPointerUpOverWorldElement = delegate (GameObject affectedGameObject)
        {
            return;
        };

        public event Action<GameObject> OnPointerClickOnOverWorldElement = delegate (GameObject affectedGameObject)
        {
            return;
        };

        public void OnPointerDown (PointerEventData eventData)
        {
            WasDragged = false;
            GameObject result = GetGameObjectUnderPointer(eventData);
            if (result != null)
                OnPointerDownOverWorldElement(result);
        }

        public void OnPointerUp (PointerEventData eventData)
        {
            GameObject result = GetGameObjectUnderPointer(eventData);
                // Unlike down and click, this fires even when the ray hits nothing, passing null.
                OnPointerUpOverWorldElement(result);
        }

        public void OnPointerClick (PointerEventData eventData)
        {
            if (WasDragged)
            {
                WasDragged = false;
                return;
            }
            GameObject result = GetGameObjectUnderPointer(eventData);
           
            if (result != null)
                OnPointerClickOnOverWorldElement(result);
        }

        public void OnDrag (PointerEventData eventData)
        {
            // Uses the per-event delta, so a slow drag made only of moves of 10 pixels or less
            // never counts as a drag.
            if (eventData.delta.magnitude > 10f)
                WasDragged = true;
        }

        GameObject GetGameObjectUnderPointer(PointerEventData eventData)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(eventData.position);
            if(Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                return hit.collider.gameObject;
            }else
            {
                return null;
            }
        }
    }
}
