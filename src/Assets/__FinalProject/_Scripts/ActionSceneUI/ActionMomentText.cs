/*
 * Drives a "get ready" to "shift" prompt from a track model each frame. Setup stores the model and
 * restarts the get-ready clip. Update then passes the player car's engine RPM to SetPosition,
 * which scrubs that clip through its length. The first time the model's action-moment timing reads
 * Perfect, the text switches to the shift prompt and a one-shot animation plays. A latch keeps
 * that from repeating until Setup is called again.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
    public class ActionMomentText : MonoBehaviour
    {
        [SerializeField]
        private Text StatusText;
        
        [SerializeField]
        private Animator Animator;

        private RectTransform m_rectTransform;
        private TrackModel m_trackModel;
        /// <summary>
        /// Latch set when the shift animation fires. While it is true, SetPosition stops scrubbing
        /// the get-ready clip. Only Setup clears it.
        /// </summary>
        private bool m_isTriggerSet = false;
        private GearShiftTiming oldActionMomentTiming;
        
        [Inject]
        private Happy.Localization.ILocalizationService LocalizationService;
        
        public void Setup(TrackModel trackModel)
        {
            m_trackModel = trackModel;
            // Clearing the latch lets the next Perfect timing fire the shift animation again. The
            // label text is left as is, because only Initialize sets the get-ready text.
            m_isTriggerSet = false;


            // Play the About to appear animation
            Animator.StopPlayback();
            Animator.Play ("ActionMomentText_GetReady", 0, 0f);
        }

        public void SetPosition(float normalizedDistanceToActionMoment)
        {
            if (m_rectTransform == null)
            {
                Initialize();
            }

            // Clamps the input to [0,1] before it is turned into a clip position.
            if (normalizedDistanceToActionMoment < 0)
            {
                normalizedDistanceToActionMoment = 0;
            }

            if (normalizedDistanceToActionMoment > 1)
            {
                normalizedDistanceToActionMoment = 1;
            }

            float maxAnimationDistance = 0.9f;
            float actualAnimationDistance = normalizedDistanceToActionMoment;
            if (actualAnimationDistance > maxAnimationDistance)
            {
                actualAnimationDistance = maxAnimationDistance;
            }
            // Maps input 0..0.9 onto the whole clip, and anything at or above 0.9 holds the last
            // frame. For example, 0.45 / 0.9 = 0.5, which is mid-clip, and 0.95 is capped to 0.9,
            // giving 1.0.
            float interpolatedAnimationDistance = actualAnimationDistance / maxAnimationDistance;

            if (!m_isTriggerSet)
            {
                // Calling Play with a normalized time every frame seeks the clip to that point, so
                // the clip follows the input instead of running on its own clock.
                Animator.Play("ActionMomentText_GetReady", 0, interpolatedAnimationDistance);
            }

            // Only Perfect is handled. Other timing values leave the prompt scrubbing.
            GearShiftTiming actionMomentTiming = m_trackModel.CurrentActionMomentTiming;
            switch (actionMomentTiming)
            {
                case GearShiftTiming.Perfect:
                {
                        if (!m_isTriggerSet)
                        {
                            StatusText.text = LocalizationService.GetLocalizedText("TXT_HUD_Shift");
                            Animator.StopPlayback();
                            Animator.Play("ActionMomentTextAnimation", 0, 0f);
                            Animator.speed = 1f;
                            m_isTriggerSet = true;
                        }

                        break;
                    }
            }
        }

        private void Initialize()
        {
            // Runs once, from Awake or lazily from SetPosition, whichever comes first. It is
            // guarded by the rect transform still being null.
            StatusText.text = LocalizationService.GetLocalizedText("TXT_HUD_GetReady");
            m_rectTransform = GetComponent<RectTransform>();
        }

        void Update()
        {
            if (m_trackModel != null)
            {
                // The engine RPM value is used as the normalized input, so values outside [0,1]
                // end up clamped.
                SetPosition(m_trackModel.PlayerCar.Model.EngineRPM);
            }
            else
            {
                // Logs on every frame until Setup supplies a model.
                Happy.Feedback_.Feedback.Log("KLM DEBUG", "Track model is null...");
            }

        }

        private void Awake()
        {
            if (m_rectTransform == null)
        {
            Initialize();
        }
        }

    }
}
