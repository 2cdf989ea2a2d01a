/*
 * Lets the inspector edit the scene's global fog at runtime. Start copies the current
 * RenderSettings fog values into the public fields, and ticking setSettings writes all of them
 * back once on the next Update.
 */
using Crashers;
using UnityEngine;

public class TestFogSettings : MonoBehaviour
{
    public bool fog;
    public Color fogColor;
    public float fogDensity;
    public float fogEndDistance;
    public FogMode fogMode;
    public float fogStartDistance;
    public bool setSettings;

    private void Start()
    {
        fog = RenderSettings.fog;
        fogColor = RenderSettings.fogColor;
        fogDensity = RenderSettings.fogDensity;
        fogEndDistance = RenderSettings.fogEndDistance;
        fogMode = RenderSettings.fogMode;
        fogStartDistance = RenderSettings.fogStartDistance;
    }



    private void Update()
    {
        if(setSettings)
        {
            // The flag is cleared first so the values are applied once per toggle rather than
            // every frame.
            setSettings = false;
            RenderSettings.fog = fog;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogStartDistance = fogStartDistance;
        }
    }


}
