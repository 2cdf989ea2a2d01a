/*
 * Turns off its assigned collider every time the component is enabled.
 */
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class WreckingBall : MonoBehaviour
    {
        [Inject]
        private IAudioController AudioController;

        public Collider Collider;

        private void OnEnable()
        {
            Collider.enabled = false;
        }
    }
}
