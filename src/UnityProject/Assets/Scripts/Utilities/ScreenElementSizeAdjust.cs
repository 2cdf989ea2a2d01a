/*
 * Sizes this object's RectTransform to the screen's pixel width and height once, at Start.
 */
using UnityEngine;

namespace Crashers
{
    public class ScreenElementSizeAdjust : MonoBehaviour {

        void Start()
        {
            this.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }
}
