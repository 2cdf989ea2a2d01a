/*
 * Once Zenject has injected the audio controller, Start tells it to load its audio.
 */
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class AnimationSetupSceneLoader : MonoBehaviour
    {

        [Inject] private IAudioController AudioController;

    // Use this for initialization
    void Start ()
    {
        AudioController.LoadAudioController();
    }
	
	
    }
}
