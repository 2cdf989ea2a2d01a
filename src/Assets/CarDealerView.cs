/*
 * Shows one preview car at a mount point, spins it continuously, lets the user drag it with
 * smoothing back to the automatic spin, and swaps cars through animated out and in transitions.
 * ShowCar only records the requested car and its list index. A single coroutine then slides the
 * old car out, returns it to CarProvider, loads the new car, reparents its view under
 * CarPositionObject and slides it in. Requests that arrive while a transition runs overwrite the
 * pending one, and that request is started when the running transition ends. RotateBy, Update and
 * ContinueRotation share the current angular velocity, and StopRotation and ContinueRotation
 * switch between dragging and the automatic spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Foundation;
using Zenject;

namespace Crashers
{
    public class CarDealerView : MonoBehaviour
    {
        [Inject]
        CarProvider CarProvider;

        [Inject]
        ICameraManager CamManager;


        [SerializeField]
        Transform CarPositionObject;
        [SerializeField]
        Animator CarTransitionAnimator;
        [SerializeField]
        Transform CarRotationTransform;
        /// <summary>
        /// Euler degrees per second of the automatic spin. ContinueRotation may flip its sign.
        /// </summary>
        [SerializeField]
        Vector3 CarRotationPerSecond;
        /// <summary>
        /// Scales the angular velocity that RotateBy derives from a drag delta.
        /// </summary>
        [SerializeField]
        float UserInputRotationMultiplier = 0.3f;
        /// <summary>
        /// Smooth time SmoothDamp uses to ease from the drag velocity back to the automatic spin.
        /// </summary>
        [SerializeField]
        float UserInputRotationDampeningTime = 0.5f;

        Car ShownCar;
        /// <summary>
        /// Parent the car view had before it was moved under CarPositionObject. It is restored
        /// before the car goes back to CarProvider.
        /// </summary>
        Transform ShownCarParent;
        /// <summary>
        /// List index of the shown car, compared with the requested index to pick slide directions.
        /// RemoveCar resets it to 0.
        /// </summary>
        int ShownCarPosition;

        /// <summary>
        /// Pending request, null when nothing is queued. Only the latest ShowCar call is kept.
        /// </summary>
        CarConfig CarToShow;
        int CarToShowPosition;

        public enum Direction
        {
            Left,
            Right
        }
        public enum Target
        {
            In,
            Out
        }

        CarConfig CarDirection;
        /// <summary>
        /// Set while the transition coroutine runs, so ShowCar never starts a second one.
        /// </summary>
        bool Transitioning;

        bool RotateCar = true;

        /// <summary>
        /// Current angular velocity in degrees per second, not an orientation.
        /// </summary>
        Vector3 CurrentCarRotation;
        Vector3 CurrentCarRotationDampVelocity;
        /// <summary>
        /// Set by Update on a paused frame and cleared by RotateBy. Velocity is zeroed only when an
        /// Update finds it still set, meaning no RotateBy call happened since the previous Update.
        /// </summary>
        bool ResetCurrentCarRotationNextFrame;


        [PostInject]
        void Init()
        {
            CamManager.SetActiveCameraRole(CameraRole.UI_Hideout);
        }

        public void StopRotation()
        {
            RotateCar = false;
        }

        /// <summary>
        /// Keeps whichever sign of the spin is closer to the current velocity, so the car keeps
        /// turning the way it was flung. Example: spin (0,20,0) and current (0,-15,0) give
        /// distances 35 and 5, so the spin becomes (0,-20,0).
        /// </summary>
        public void ContinueRotation()
        {
            RotateCar = true;

            float distToNorm = Vector3.Distance(CurrentCarRotation, CarRotationPerSecond);
            float distToNeg = Vector3.Distance(CurrentCarRotation, -CarRotationPerSecond);

            CarRotationPerSecond = distToNorm < distToNeg ? CarRotationPerSecond : -CarRotationPerSecond;
        }

        /// <summary>
        /// Applies the drag at once and turns it into a velocity. For a delta (0,2,0) at deltaTime
        /// 0.02 with multiplier 0.3, that is (0,30,0) degrees per second.
        /// </summary>
        public void RotateBy(Vector3 delta)
        {
            ResetCurrentCarRotationNextFrame = false;
            CarRotationTransform.Rotate(delta);
            CurrentCarRotation = delta / Time.deltaTime * UserInputRotationMultiplier;
        }

        void Update()
        {
            if (RotateCar)
            {
                // Eases the velocity toward the automatic spin over about
                // UserInputRotationDampeningTime seconds.
                CurrentCarRotation = Vector3.SmoothDamp(CurrentCarRotation, CarRotationPerSecond, ref CurrentCarRotationDampVelocity, UserInputRotationDampeningTime);
                CarRotationTransform.Rotate(CurrentCarRotation * Time.deltaTime);
            }
            else if (ResetCurrentCarRotationNextFrame)
            {
                CurrentCarRotation = Vector3.zero;
            }
            else
            {
                ResetCurrentCarRotationNextFrame = true;
            }
        }

        public Vector3 CarPosition
        {
            get { return CarPositionObject.position; }
        }

        public void RemoveCar()
        {
            if (ShownCar != null)
            {
                // The parent is restored before CarProvider removes the car, so the view goes back
                // to where the provider placed it.
                ShownCar.View.transform.SetParent(ShownCarParent);
                CarProvider.RemoveCar(CarProvider.CarRole.PreviewPlayer);
                ShownCar = null;
                ShownCarPosition = 0;
            }
        }

        public void ShowCar(CarConfig car, int atPosition)
        {
            CarToShow = car;
            CarToShowPosition = atPosition;
            // During a transition the stored request is picked up at its end.
            if (Transitioning == false)
            {
                TaskManager.StartRoutine(Co_PlayNextCarTransition(), string.Empty);
            }
        }
        IEnumerator Co_PlayNextCarTransition()
        {
            Transitioning = true;

            // Moving to a higher index slides the old car left. A lower or equal index slides it
            // right.
            Direction outDirection = CarToShowPosition > ShownCarPosition ? Direction.Left : Direction.Right;
            if (ShownCar != null)
            {
                yield return PlayCarTransition(outDirection, Target.Out).WaitInCoroutine();

                ShownCar.View.transform.SetParent(ShownCarParent);
                CarProvider.RemoveCar(CarProvider.CarRole.PreviewPlayer);
            }

            // Going from index 2 to 5 gives Out Left and then In Right. For an equal index, the
            // car comes in the same way the old one went out.
            Direction inDirection = CarToShowPosition < ShownCarPosition ? Direction.Left : CarToShowPosition == ShownCarPosition ? outDirection : Direction.Right;

            ShownCarPosition = CarToShowPosition;

            CarConfig carToShow = CarToShow;
            // The pending request is cleared before the awaited load, so any ShowCar call made
            // during the load or the in transition is seen at the end.
            CarToShow = null;
            CarToShowPosition = 0;

            yield return CarProvider.LoadCar(CarProvider.CarRole.PreviewPlayer, carToShow).WaitInCoroutine();



            CarProvider.ShowCar(CarProvider.CarRole.PreviewPlayer);
            ShownCar = CarProvider.GetCar(CarProvider.CarRole.PreviewPlayer);
            ShownCar.Reset();
            ShownCar.SetStrategy(CarStrategyId.Hideout);
            // Passing false keeps the view's local position, rotation and scale, which now apply
            // relative to CarPositionObject.
            ShownCarParent = ShownCar.View.transform.parent;
            ShownCar.View.transform.SetParent(CarPositionObject, false);



            yield return PlayCarTransition(inDirection, Target.In).WaitInCoroutine();


            Transitioning = false;

            // Chains a new coroutine for a request that arrived during this transition.
            if (CarToShow != null)
            {
                TaskManager.StartRoutine(Co_PlayNextCarTransition(), string.Empty);
            }
        }

        /// <summary>
        /// The animator's StateEnteredFinishableAction behaviour receives the same FinishableAction
        /// the task is built with, which links the animation to the task the coroutine waits on.
        /// The state played is named target then direction, for example "OutLeft".
        /// </summary>
        Task PlayCarTransition(Direction direction, Target target)
        {
            var act = new FinishableAction();
            var behaviour = CarTransitionAnimator.GetBehaviour<StateEnteredFinishableAction>();
            if (behaviour == null)
            {
                Debug.LogError("UIScreenOutDone-Script missing on CarTransitionAnimator of CarDealerView");
            }
            behaviour.FinishableAction = act;

            var task = new Task(() =>
            {
                string transition = target.ToString() + direction.ToString();
                CarTransitionAnimator.Play(transition);
            }, act, TaskStrategy.MainThread);
            task.Start();

            return task;
        }

        public void ShowCar(CarConfig carConfig)
        {
        }

        void OnDestroy()
        {
            // Hands any shown car back to CarProvider when the view is destroyed.
            RemoveCar();
        }
    }
}
