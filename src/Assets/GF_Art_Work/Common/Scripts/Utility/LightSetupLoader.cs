/*
 * Keeps one snapshot of the scene's skybox, ambient and fog values in serialized fields, and
 * writes it into Unity's global RenderSettings each time the component is enabled.
 * CopyFromRenderSettings works the other way: it reads the current global values into the fields
 * and reports whether any of them changed, so a caller can tell whether the snapshot needs saving.
 * Copy takes a snapshot from another loader. The fields carry HideInInspector, so the default
 * Inspector does not show them, and these two methods are the shown ways to fill them.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LightSetupLoader : MonoBehaviour
{
    [HideInInspector] public Material SkyBox = null;
    [HideInInspector] public AmbientMode AmbientMode = AmbientMode.Skybox;
    [HideInInspector] public Color AmbientLight;
    [HideInInspector] public bool Fog = false;
    [HideInInspector] public Color FogColor;
    [HideInInspector] public float FogDensity;
    [HideInInspector] public float FogEndDistance;
    [HideInInspector] public FogMode FogMode;
    [HideInInspector] public float FogStartDistance = 0.0f;


    /// <summary>
    /// Overwrites all nine lighting fields with the values from other and leaves RenderSettings
    /// alone, so the copied values only take effect on the next OnEnable. A null other throws when
    /// its first field is read.
    /// </summary>
    public void Copy(LightSetupLoader other)
    {
        SkyBox = other.SkyBox;
        AmbientMode = other.AmbientMode;
        AmbientLight = other.AmbientLight;
        Fog = other.Fog;
        FogColor = other.FogColor;
        FogDensity = other.FogDensity;
        FogEndDistance = other.FogEndDistance;
        FogMode = other.FogMode;
        FogStartDistance = other.FogStartDistance;
    }

    /// <summary>
    /// Compares each field with its RenderSettings counterpart and copies only the ones that
    /// differ. It returns true if at least one field changed. For example, if only fogDensity moved
    /// from 0.01 to 0.02, only FogDensity is written and the result is true.
    /// </summary>
    public bool CopyFromRenderSettings()
    {
        // dirty stays false when the snapshot already matches, so a second call made right after a
        // first returns false.
        bool dirty = false;

        if (SkyBox != RenderSettings.skybox)
        {
            SkyBox = RenderSettings.skybox;
            dirty = true;
        }
        if (AmbientMode != RenderSettings.ambientMode)
        {
            AmbientMode = RenderSettings.ambientMode;
            dirty = true;
        }
        if (AmbientLight != RenderSettings.ambientLight)
        {
            AmbientLight = RenderSettings.ambientLight;
            dirty = true;
        }
        if (Fog != RenderSettings.fog)
        {
            Fog = RenderSettings.fog;
            dirty = true;
        }
        if (FogColor != RenderSettings.fogColor)
        {
            FogColor = RenderSettings.fogColor;
            dirty = true;
        }
        if (FogDensity != RenderSettings.fogDensity)
        {
            FogDensity = RenderSettings.fogDensity;
            dirty = true;
        }
        if (FogEndDistance != RenderSettings.fogEndDistance)
        {
            FogEndDistance = RenderSettings.fogEndDistance;
            dirty = true;
        }
        if (FogMode != RenderSettings.fogMode)
        {
            FogMode = RenderSettings.fogMode;
            dirty = true;
        }
        if (FogStartDistance != RenderSettings.fogStartDistance)
        {
            FogStartDistance = RenderSettings.fogStartDistance;
            dirty = true;
        }

        return dirty;
    }

    /// <summary>
    /// Applies the stored snapshot to the global settings on every enable, including when the
    /// component is first loaded active, and replaces whatever lighting was set before. Disabling
    /// the component does not restore the earlier values.
    /// </summary>
    private void OnEnable()
    {
        RenderSettings.skybox = SkyBox;
        RenderSettings.ambientMode = AmbientMode;
        RenderSettings.ambientLight = AmbientLight;
        RenderSettings.fog = Fog;
        RenderSettings.fogColor = FogColor;
        RenderSettings.fogDensity = FogDensity;
        RenderSettings.fogEndDistance = FogEndDistance;
        RenderSettings.fogMode = FogMode;
        RenderSettings.fogStartDistance = FogStartDistance;
    }
}
