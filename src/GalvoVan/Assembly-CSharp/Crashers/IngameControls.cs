/*
 * Turns touch input on this screen into car commands. With the SwipeGestures dev setting on, drags
 * on the drag panel are measured in centimetres; once a drag is far or fast enough, it is
 * published as a single left or right press-and-release. A short tap instead triggers the
 * action-moment button. IsSwipe is the state the drag handlers set and the pointer handlers check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using Crashers.Installers;

namespace Crashers
{
    public class IngameControls : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        public UIIngame_Fraction UIIngame_Fraction;
        public Happy.UI.HappyDragPanel DragPanel;
        public Animator GearShiftButtonAnimator;

        [Tooltip("Value in cm")]
        public float SwipeThreshold = 1.5f;
        [Tooltip("Cm in seconds")]
        public float MinSwipeSpeed = 3.0f;
        [Tooltip("The amount of time the player can touch and release the screen for being recognized as a tap")]
        public float MaxTapTime = 0.25f;

        /// <summary>
        /// Set at most once per drag by UpdateGesture and cleared by EndGesture, so each drag sends
        /// one direction.
        /// </summary>
        private bool IsSwipe;
        private Vector2 StartPos;
        private float SwipeStartTime;
        private float TapStartTime;

        [Inject]
        private Happy.Messages.IHappyMessengerHub MessageHub;

        [Inject]
        private IDevSettings DevSettings;

        [Inject]
        private ITimeProvider TimeProvider;

        [PostInject]
        private void Init()
        {
            // With swipes off, this object is disabled, every child of the dev panel is shown, and
            // no drag handlers are attached.
            if (!DevSettings.SwipeGestures)
            {
                gameObject.SetActive(false);
                foreach (var child in UIIngame_Fraction.DevPanel.transform)
                {
                    (child as Transform).gameObject.SetActive(true);
                }

                return;
            }

            DragPanel.OnDragBegin += StartGesture;
            DragPanel.OnDragEnd += EndGesture;
            DragPanel.OnDragDelta += UpdateGesture;
        }
        

        private void StartGesture(PointerEventData eventData)
        {
            SwipeStartTime = TimeProvider.Time;
            StartPos = eventData.position;
        }

        private void UpdateGesture(PointerEventData eventData)
        {
            float swipeDelta;
            float swipeTime;
            float swipeSpeed;

            // Only horizontal travel counts. Example: 160 px at 320 dpi is 0.5 in, or 1.27 cm,
            // under the 1.5 cm threshold; reached in 0.3 s that is about 4.2 cm/s, above 3, so it
            // is still a swipe.
            swipeDelta = Mathf.Abs(eventData.position.x - StartPos.x);
            swipeTime = TimeProvider.Time - SwipeStartTime;
            swipeSpeed = ToMetric((swipeDelta / Screen.dpi)) / swipeTime;

            if (!IsSwipe && (ToMetric(swipeDelta / Screen.dpi) >= SwipeThreshold || swipeSpeed >= MinSwipeSpeed))
            {
                IsSwipe = true;

                // Released follows pressed at once, so a swipe acts as one tap in that direction;
                // a zero horizontal offset publishes nothing.
                if (eventData.position.x - StartPos.x > 0)
                {
                    MessageHub.Publish(new CarControlPressedMessage(this, CarDirection.Right));
                    MessageHub.Publish(new CarControlReleasedMessage(this, CarDirection.Right));
                }
                else if (eventData.position.x - StartPos.x < 0)
                {
                    MessageHub.Publish(new CarControlPressedMessage(this, CarDirection.Left));
                    MessageHub.Publish(new CarControlReleasedMessage(this, CarDirection.Left));
                }
            }
        }

        private void EndGesture(PointerEventData eventData)
        {
            IsSwipe = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
			TapStartTime = TimeProvider.Time;

            if (!IsSwipe)
            {
                GearShiftButtonAnimator.SetTrigger("Pressed");
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click counts as a tap only when no swipe is active and at most MaxTapTime seconds
            // have passed since OnPointerDown.
            if (!IsSwipe && (TimeProvider.Time - TapStartTime) <= MaxTapTime)
            {
                UIIngame_Fraction.UseActionMomentButton();
            }
        }

        private void OnDestroy()
        {
            // Removing handlers that were never attached, as when swipes are off, changes nothing.
            if (DragPanel != null)
            {
                DragPanel.OnDragBegin -= StartGesture;
                DragPanel.OnDragEnd -= EndGesture;
                DragPanel.OnDragDelta -= UpdateGesture;
            }
        }

        private float ToMetric(float inch)
        {
            return inch * 2.54f;
        }
    }
}
