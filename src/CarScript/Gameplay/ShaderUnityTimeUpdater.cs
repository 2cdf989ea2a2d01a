using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// Updates "_globalUnityTime" value in shaders. Shader._globalUnityTime updated only when Game started some key moments,
    /// so for some super pretty effect like dropping stuff down, imperfection to the model surfaces,
    /// we need to inject Time.time to the shader at a real time.
    /// We have to attach ShaderUnityTimeUpdater to the car as it will not work for another game objects.
    /// WARNING:Test your effect in preview scene
    /// </summary>
    public class ShaderUnityTimeUpdater : MonoBehaviour
    {
        const string GameObjectName = "ShaderUnityTimeUpdater";

        public static GameObject CreateUpdater()
        {
            // The object is created unparented; the caller must parent it under the car so
            // RemoveUpdater can find it by name.
            var aGameObject = new GameObject(GameObjectName);
            aGameObject.AddComponent<ShaderUnityTimeUpdater>();
            return aGameObject;
        } 

        public static void RemoveUpdater(GameObject parentGameObject)
        {
            // Searches only the direct children by name.
            var aGameObjectUnittimeUpdater =  parentGameObject.transform.FindChild(GameObjectName);
            if (aGameObjectUnittimeUpdater != null)
            {
                Destroy(aGameObjectUnittimeUpdater.gameObject);
            }
        }

        void Update()
        {
            // Writes a global, so every active updater writes the same value.
            Shader.SetGlobalFloat("_globalUnityTime", Time.time);
        }
    }
}
