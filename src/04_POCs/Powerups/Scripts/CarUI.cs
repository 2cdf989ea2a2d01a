/*
 * Holds inspector-assigned references to the car's speed and countdown text, traffic-light images,
 * and steam-launcher slider and label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Crashers
{
    public class CarUI : MonoBehaviour
    {
        public Text CarSpeedUI = null;
        public Text CountDownUI = null;
        public Image[] TrafficLights = null;
        public Slider SteamLauncherSlider = null;
        public Text SteamLauncherText = null;

        public void Setup(TrackModel model)
        {
        }
    }
}
