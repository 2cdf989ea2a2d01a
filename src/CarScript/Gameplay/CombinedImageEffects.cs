using UnityEngine;

namespace Crashers
{
    // The camera's combined image effect (depth of field and motion blur); the renderer draws it from these values.
    public class CombinedImageEffects : MonoBehaviour
    {
        public float focalSize = 2f;
        public float maxVelocity;
        public float velocityScale;
    }
}
