/*
 * A scene component that loads one effect by ID through an injected IEffectProvider and ties its
 * playback to Unity's enable, disable and destroy callbacks. Injection triggers Init, which starts
 * Co_Load. Co_Load waits for the load Task and registration, takes an instance from GetEffect, and
 * plays it if the component was enabled at that point or if Play was requested during loading.
 * Every step is skipped when the provider is missing or its Priority is higher than this
 * reference's. The effect ID is serialized as a string and converted back after deserialization.
 */
using Foundation;
using Happy.Coroutines;
using UnityEngine;
using Zenject;

namespace Happy.EffectSystem.Internal
{
    [System.Serializable]
    public class EffectReference : MonoBehaviour, ISerializationCallbackReceiver
    {
        private const string LOADER_ID = "System://EffectProvider/EffectReference";
        private const string Domain = "Effect Reference";

        /// <summary>
        /// Not serialized directly. OnBeforeSerialize copies it into EffectNameString, and
        /// OnAfterDeserialize rebuilds it from that string.
        /// </summary>
        [System.NonSerialized] public EffectId EffectName;
        [SerializeField] private string EffectNameString;

        [SerializeField] EffectPriority _priority = EffectPriority.Medium;
        /// <summary>
        /// Priority and ShouldAutoRelease can only be changed in the editor outside play mode. At
        /// runtime the setter logs an error and keeps the old value.
        /// </summary>
        public EffectPriority Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                if(IsEditedByPerson())
                {
                    _priority = value;
                }
                else
                {
                    Feedback_.Feedback.Error(Domain, "The setting Priority should only be called while setting up a Scene in Edit Mode!");
                }
            }
        }

        [SerializeField] private bool _shouldAutoRelease;

        public bool ShouldAutoRelease
        {
            get
            {
                return _shouldAutoRelease;
            }
            set
            {
                if(IsEditedByPerson())
                {
                    _shouldAutoRelease = value;
                }
                else
                {
                    Feedback_.Feedback.Error(Domain, "The setting ShouldAutoRelease should only be called while setting up a Scene in Edit Mode!");
                }
            }
        }


        /// <summary>
        /// OnEnable and IsEffectAllowedByProvider both check for null here, since Unity callbacks
        /// can run before injection.
        /// </summary>
        [Inject]
        public IEffectProvider Provider { get; private set; }

        private Effect _effect;
        /// <summary>
        /// Assigning a non-null effect links it back to this reference through SetupWithReference.
        /// Stop and Release set this to null once the effect reports it is released.
        /// </summary>
        public Effect Effect
        {
            get
            {
                return _effect;
            }
            private set
            {
                _effect = value;

                if (_effect != null)
                {
                    _effect.SetupWithReference(this);
                }
            }
        }

        /// <summary>
        /// Non-null while Co_Load is running. Load uses it to block a second concurrent load, and
        /// Play uses it to defer playback.
        /// </summary>
        private Happy.Coroutines.Coroutine CoLoading;

        private bool IsInitialised = false;
        private bool ShouldPlayAfterLoad = false;


        /// <summary>
        /// Runs after injection. Taking enabled at this moment means an effect that finishes
        /// loading only starts playing if the component was enabled then, or if Play was called
        /// during the load.
        /// </summary>
        [PostInject]
        private void Init()
        {
            IsInitialised = true;
            ShouldPlayAfterLoad = enabled;
            Load();
        }

        /// <summary>
        /// OnEnable can fire before injection; IsInitialised stops Play from running until Init has
        /// started the load.
        /// </summary>
        private void OnEnable()
        {
            if (Provider == null)
            {
                Feedback_.Feedback.Error(Domain, "Effect Provider didn't got injected for: {0}! Was the Effect Reference Game Object disabled in Editor Mode?", this);
            }

            if (IsInitialised)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private void OnDestroy()
        {
            Release();
        }

        /// <summary>
        /// Starts only when no effect is held, the ID is not None and no load is already in
        /// progress, so repeated calls do nothing.
        /// </summary>
        private void Load()
        {
            if(IsEffectAllowedByProvider() == false)
            {
                return;
            }

            if (Effect == null && EffectName != EffectId.None && CoLoading == null)
            {
                CoLoading = TaskManager.StartRoutine(Co_Load());
            }
        }


        /// <summary>
        /// Three cases: play an existing effect if it is allowed and the component is active,
        /// record the request while loading so Co_Load plays it afterwards, or warn when there is
        /// nothing at all.
        /// </summary>
        private void Play()
        {
            if (Effect != null)
            {
                if (IsEffectAllowedByProvider() == false)
                {
                    return;
                }
                
                if (isActiveAndEnabled)
                {
                    Effect.Play();
                }
            }
            else if(CoLoading != null)
            {
                ShouldPlayAfterLoad = true;
            }
            else
            {
                Feedback_.Feedback.Warning(Domain, "The Reference Insstance {0} has no Effect to play!", this);
            }
        }
        /// <summary>
        /// Stop and Release drop the reference only if the effect reports IsReleased afterwards;
        /// otherwise it is kept for later Play calls.
        /// </summary>
        private void Stop()
        {
            if (Effect != null)
            {
                Effect.Stop();

                if (Effect.IsReleased)
                {
                    Effect = null;
                }
            }
            else
            {
                Feedback_.Feedback.Warning(Domain, "The Reference Insstance {0} has no Effect to stop!", this);
            }
        }

        private void Release()
        {
            if (Effect != null)
            {
                Effect.Release();
                
                if (Effect.IsReleased)
                {
                    Effect = null;
                }
            }
            else
            {
                Feedback_.Feedback.Warning(Domain, "The Reference Insstance {0} has no Effect to release!", this);
            }
        }

        /// <summary>
        /// Loading uses the fixed LOADER_ID, so every reference shares one loader group.
        /// Registration is awaited after the Task so that GetEffect can find the asset.
        /// </summary>
        private System.Collections.IEnumerator Co_Load()
        {
            Task task = Provider.LoadEffect(EffectName, LOADER_ID);
            if (task != null)
            {
                yield return task.WaitInCoroutine();
                yield return Provider.WaitForRegister(EffectName);
                Effect = Provider.GetEffect(EffectName);

                if (Effect != null && ShouldPlayAfterLoad)
                {
                    Play();
                }
            }
            // Cleared even when the provider returned no Task, so a later Load can try again.
            CoLoading = null;
        }

        #region Serializable

        public void OnBeforeSerialize()
        {
            EffectNameString = EffectGenerics.GetEffectNameString(EffectName);
        }

        public void OnAfterDeserialize()
        {
            EffectName = EffectGenerics.GetEffectId(EffectNameString);
        }
        #endregion

        /// <summary>
        /// A missing provider is logged as an error. A reference whose Priority compares below the
        /// provider's (Medium by default) is logged and neither loaded nor played.
        /// </summary>
        private bool IsEffectAllowedByProvider()
        {
            bool isAllowed = Provider != null;
            if(isAllowed == false)
            {
                Feedback_.Feedback.Error(Domain, "Effect: {0} does not have its Effect Provider initialised!", this);
                return false;
            }

            isAllowed = Priority >= Provider.Priority;
            if(isAllowed == false)
            {
                Feedback_.Feedback.Log(Domain, "Effect: {0} disabled for the current Effect Provider: {1} Priority: {2}", this, Provider, Provider.Priority);
            }
            return isAllowed;
        }

        /// <summary>
        /// True only in the editor and outside play mode, which is the rule both guarded setters
        /// enforce.
        /// </summary>
        private bool IsEditedByPerson()
        {
            return !Application.isPlaying && Application.isEditor;
        }
    }
}
