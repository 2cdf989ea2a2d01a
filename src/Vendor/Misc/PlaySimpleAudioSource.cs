/*
 * Plays a sound by switching its AudioSource's GameObject on. Awake sets the initial active state
 * from PlayOnAwake, and Play activates it later.
 */
using UnityEngine;

namespace Crashers
{
  public class PlaySimpleAudioSource : MonoBehaviour
  {
    public AudioSource Source       ;
    public bool        PlayOnAwake = true;

    private void Awake()
    {
      Source.gameObject.SetActive(PlayOnAwake);
    }

    public void Play()
    {
      Source.gameObject.SetActive(true);
    }
  }
}
