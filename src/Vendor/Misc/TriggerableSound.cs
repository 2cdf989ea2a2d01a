/*
 * Plays a named audio item through an injected audio controller when one of three triggers fires:
 * the component becoming enabled, a collision with a transform whose own or ancestor name equals
 * CollisionTriggerTarget, or a direct PlaySound call. A sound plays either as music or as a
 * tracked AudioObject, which can later be stopped with a fade or finished as a sequence and, with
 * UpdateVolume, re-volumed every frame. Enable-triggered sounds stop on disable unless
 * DestroyAfterPlay is set. PlaySound does nothing when no controller was injected.
 */
using System;
using Zenject;
using UnityEngine;

namespace Crashers
{
  public class TriggerableSound : MonoBehaviour
  {
    public enum TriggerType
    {
      OnEnable,
      OnCollision,
      OnUICall
    }

    public TriggerType SelectedTriggerType;

    public AudioItems AudioItem                ;
    public string     AudioItemName            = "None";
    [Range(0,1)]
    public float      OverrideVolume           = 1f;
    public float      Offset                   ;
    public float      FadeOutTime              ;
    public float      FadeInTime               ;
    public string     CollisionTriggerTarget   ;
    public bool       PlayOnce                 ;
    public bool       PlayAsMusic              ;
    public bool       UpdateVolume             ;
    public bool       DestroyAfterPlay         ;
    public bool       IsFinishableSequence     ;

    private AudioObject AudioObject;
    
    [Inject]
    private IAudioController AudioController;

    void Update()
    {
      if (AudioObject != null && UpdateVolume)
        AudioObject.SetVolume(OverrideVolume);
    }

    void OnEnable()
    {
      // AudioItemName must name an AudioItems member, or Enum.Parse throws before any sound can
      // play.
      AudioItem = (AudioItems)Enum.Parse(typeof(AudioItems), AudioItemName);
      if (SelectedTriggerType == TriggerType.OnEnable) PlaySound();
    }

    void OnCollisionEnter(Collision collision)
    {
      if (SelectedTriggerType == TriggerType.OnCollision)
      {
        var didHitTarget = CheckIfHitTriggerTarget(collision.collider.transform);
        if (didHitTarget)
        {
          // "Already played" means an AudioObject is stored, and music plays never store one.
          // PlayOnce therefore does not limit repeated music.
          var dontPlay = PlayOnce && AlradyPlayed();
          if (!dontPlay) PlaySound();
        }
      }
    }

    void OnDisable()
    {
      // Destroy(this) in DestroyIfChecked also triggers OnDisable, so this check keeps a
      // destroy-after-play sound from being stopped the moment it starts.
      if (SelectedTriggerType == TriggerType.OnEnable && !DestroyAfterPlay)
        StopSound();
    }

    public void PlaySound()
    {
      if (AudioController == null)
        return;
      
      // UI-triggered sounds ignore time scale and are detached to the scene root instead of
      // following this object.
      if (SelectedTriggerType == TriggerType.OnUICall)
      {
        if (PlayAsMusic)
        {
          AudioController.PlayMusic(AudioItemName);
        }
        else
        {
          AudioObject = AudioController.Play(AudioItemName, volume: OverrideVolume, offset: Offset, fadeIn: FadeInTime);
          if (AudioObject != null && AudioObject.transform != null) AudioObject.transform.parent = null;
        }
      }
      else if (Time.timeScale >= 0.9f)
      {
        if (PlayAsMusic) AudioController.PlayMusic(AudioItemName);
        else
        {
          // Played attached to this transform and then moved up to this object's parent.
          AudioObject = AudioController.Play(AudioItemName, transform, OverrideVolume, Offset, FadeInTime);
          ParentSoundObject1Up();
        }
      }

      DestroyIfChecked();
    }

    private bool AlradyPlayed()
    {
      return (AudioObject != null);
    }

    public void StopSound()
    {
      if (AudioObject != null)
      {
        if (IsFinishableSequence)
          AudioObject.FinishSequence();
        else
          AudioObject.Stop(FadeOutTime);
      }
    }

    /// <summary>
    /// Walks up the hierarchy to the root. For example, hitting child "Wheel" of "Car" with target
    /// "Car" fails on "Wheel" and then matches on its parent.
    /// </summary>
    private bool CheckIfHitTriggerTarget(Transform objectTransform)
    {
      if (objectTransform.parent == null)
        return objectTransform.name.Equals(CollisionTriggerTarget);

      return objectTransform.name.Equals(CollisionTriggerTarget) || CheckIfHitTriggerTarget(objectTransform.parent);
    }

    private void DestroyIfChecked()
    {
      // Only this component is destroyed; the GameObject stays.
      if (DestroyAfterPlay) Destroy(this);
    }

    private void ParentSoundObject1Up()
    {
      // A sound object with no parent is left at the root.
      if (AudioObject != null && AudioObject.transform.parent != null)
        AudioObject.transform.parent = transform.parent;
    }
  }
}
