/*
 * Wraps a toolkit audio object in a component of the same name, so callers can play, stop, finish,
 * spatialize and set pitch or volume without handling the toolkit type directly. CreateFromObject
 * adds the wrapper to the toolkit object's GameObject and records its audio item name. Each frame,
 * Update drops the reference once the toolkit object's audioID no longer matches that name. After
 * that, Play, Stop and FinishSequence log a warning and do nothing, the setters return silently
 * and IsPlaying reports false.
 */
using Happy;
using Happy.AudioToolkit;
using Happy.Feedback_;
using UnityEngine;

namespace Crashers
{
  public class AudioObject : MonoBehaviour
  {
    public string AudioItemName ;
    
    public Happy.AudioToolkit.AudioObject ReferencedObject { get; private set; }

    void Update()
    {
      if (ReferencedObject == null)
        return;
      
      // A mismatch means the toolkit object now carries a different sound, so the wrapper releases
      // it rather than control the wrong audio.
      if (AudioItemName != ReferencedObject.audioID) ReferencedObject = null;
    }

    public void Play()
    {
      var isObjectReferenced = CheckIfObjectIsReferenced();
      if (isObjectReferenced) ReferencedObject.Play(0f);
    }

    public void Stop(float fadeOut = 0f)
    {
      var isObjectReferenced = CheckIfObjectIsReferenced();
      if (isObjectReferenced) ReferencedObject.Stop(fadeOut);
    }

    public void FinishSequence()
    {
      var isObjectReferenced = CheckIfObjectIsReferenced();
      if (isObjectReferenced) ReferencedObject.FinishSequence();
    }

    public void MakeSpatial(float minDistance = 1, float maxDistance = 50, AudioRolloffMode mode = AudioRolloffMode.Linear)
    {
      if (ReferencedObject == null)
        return;
      
      // Only the primary audio source is changed; other sources on the toolkit object keep their
      // settings.
      var hostAudioSource = ReferencedObject.primaryAudioSource;

      hostAudioSource.rolloffMode  = mode;
      hostAudioSource.maxDistance  = maxDistance;
      hostAudioSource.minDistance  = minDistance;
      hostAudioSource.spatialBlend = 1; // We want it to be completely spatial 
    }

    public void SetPitch(float pitch)
    {
      if (ReferencedObject == null)
        return;
      
      ReferencedObject.pitch = pitch;
    }

    public void SetVolume(float volume)
    {
      if (ReferencedObject == null)
        return;
      
      ReferencedObject.volume = volume;
    }

    public bool IsPlaying()
    {
      return (ReferencedObject != null) && ReferencedObject.IsPlaying();
    }

    /// <summary>
    /// Shared guard for Play, Stop and FinishSequence; unlike the setters, it reports a warning
    /// when there is nothing to act on.
    /// </summary>
    private bool CheckIfObjectIsReferenced()
    {
      if (ReferencedObject == null)
      {
        Feedback.Warning("AudioObject", "Trying to interact with unreferenced AudioObject");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns null for null input. Each call adds a new component, so wrapping the same object
    /// twice yields two wrappers.
    /// </summary>
    public static AudioObject CreateFromObject(Happy.AudioToolkit.AudioObject happyAudioObject)
    {
      if (happyAudioObject == null) return null;

      var crashersAudioObject = happyAudioObject.gameObject.AddComponent<AudioObject>();
      
      crashersAudioObject.ReferencedObject = happyAudioObject;
      crashersAudioObject.AudioItemName    = happyAudioObject.audioItem.Name;

      return crashersAudioObject;
    }
  }
}
