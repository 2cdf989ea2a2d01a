/*
 * Plays a car's presentation and hideout animations on its CarPornAnimator and exposes each one as
 * a Task. Each transition pairs an animator trigger with a StateEnteredFinishableAction behaviour
 * found by id, and the task is tied to that behaviour's FinishableAction. OutAnimationIsRunning is
 * set while the hideout out animation plays; until the out task's continuation clears it, the in,
 * special and out calls do nothing. The presentation animation switches the active camera role and
 * is finished by the CarPornDone behaviour or by AbortCarPornAnimation.
 */
using Happy.Feedback_;
using UnityEngine;
using Foundation;
namespace Crashers
{
    public class CarAnimationController
    {
        Animator CarAnimator;
        CarView ControlledView;
        FinishableAction CarPornFinishableAction;
        ICameraManager CameraManager;
        CarProvider.CarRole Role;
        private readonly string LOG_TAG = "CarAnimationController";
        /// <summary>
        /// True from the start of PlayHideoutOutAnimation until its task continues into
        /// FinishOutAnimation.
        /// </summary>
        bool OutAnimationIsRunning;

        public CarAnimationController(CarView controlledView, CarProvider.CarRole role, ICameraManager cameraManager)
        {
            ControlledView = controlledView;
            CarAnimator = controlledView.CarPornAnimator;
            CameraManager = cameraManager;
            Role = role;
        }

        /// <summary>
        /// Returns Task.EmptyTask while the out animation runs. Otherwise the special idle is
        /// stopped before the StartIdleIn trigger, and the task is tied to the IdleAnimationDone
        /// behaviour.
        /// </summary>
        public Task PlayHideoutInAnimation()
        {
            if (OutAnimationIsRunning)
            {
                return Task.EmptyTask;
            }
            StopHideoutSpecialAnimation();
            Task animationTask = CreateCarTransitionTask("StartIdleIn", "IdleAnimationDone");
            return animationTask;
        }

        /// <summary>
        /// Sets the guard before starting, so overlapping calls get an empty task; the continuation
        /// clears it again.
        /// </summary>
        public Task PlayHideoutOutAnimation()
        {
            if (OutAnimationIsRunning)
            {
                return Task.EmptyTask;
            }
            OutAnimationIsRunning = true;
            StopHideoutSpecialAnimation();
            Task animationTask = CreateCarTransitionTask("StartIdleOut", "OutAnimationDone");
            animationTask.ContinueWith(FinishOutAnimation);
            return animationTask;
        }

        private void FinishOutAnimation(Task obj)
        {
            OutAnimationIsRunning = false;
        }

        /// <summary>
        /// Fire and forget. Pending triggers are reset first, since Animator triggers stay set
        /// until consumed and an earlier StartIdleOut or StartIdleIn would otherwise still be
        /// pending.
        /// </summary>
        public void PlayHideoutSpecialAnimation()
        {
            if (OutAnimationIsRunning)
            {
                return;
            }
            ResetAnimationTrigger();
            Task idleAnimationTask = CreateCarTransitionTask( "StartIdleSpecial", "IdleAnimationDone");
            idleAnimationTask.Start();
        }

        /// <summary>
        /// Clears pending triggers, then sets StopIdleSpecial; the in and out calls run this before
        /// setting their own trigger.
        /// </summary>
        public void StopHideoutSpecialAnimation()
        {
            ResetAnimationTrigger();
            CarAnimator.SetTrigger("StopIdleSpecial");
        }

        void ResetAnimationTrigger()
        {
            CarAnimator.ResetTrigger("StartIdleOut");
            CarAnimator.ResetTrigger("StartIdleIn");
            CarAnimator.ResetTrigger("StopIdleSpecial");
        }

        /// <summary>
        /// Resets the camera pose, then hands a fresh FinishableAction to the CarPornDone
        /// behaviour. The task body activates the camera's parent, switches to this role's camera
        /// and plays the named state. The task is returned without being started.
        /// </summary>
        public Task PlayCarPornAnimation(string animation)
        {
            ResetCarPornCamera();
            
            CarPornFinishableAction = new FinishableAction();
            CarAnimator.GetBehaviour<CarPornDone>().FinishableAction = CarPornFinishableAction;
            
            var animationTask = new Task(() =>
            {
                ControlledView.CarPornCamera.transform.parent.gameObject.SetActive(true);
                CameraManager.SetActiveCameraRole(Car.CarRoleToCameraRole(Role));
                CarAnimator.Play(animation);

            }, CarPornFinishableAction);

            animationTask.ContinueWith(t =>
            {
            });

            return animationTask;
        }

        /// <summary>
        /// Needs an earlier PlayCarPornAnimation, because it finishes that call's FinishableAction.
        /// Layer -1 lets Unity find the layer holding the state, and normalized time 1 jumps to its
        /// end.
        /// </summary>
        public void AbortCarPornAnimation(string animation)
        {
            CarAnimator.Play(animation, -1, 1);
            CarPornFinishableAction.OnFinish();
        }

        void ResetCarPornCamera()
        {
            ControlledView.CarPornCamera.transform.localPosition = Vector3.zero;
            ControlledView.CarPornCamera.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Warns and returns Task.EmptyTask when no behaviour on the animator has the result state
        /// id. Otherwise a new FinishableAction is put on that behaviour, and the task is started
        /// before it is returned. The task enables the animator and sets the trigger; a missing
        /// animator only logs an error.
        /// </summary>
        private Task CreateCarTransitionTask(string transitionName, string resultStateId)
        {
            var finishableAction = new FinishableAction();

            StateEnteredFinishableAction resultStateFinishableAction = GetFinishableActionForId(resultStateId);

            if (resultStateFinishableAction == null)
            {
                Feedback.Warning(LOG_TAG, string.Format("StateEnteredFinishableAction-Script with id {0} is missing on CarTransitionAnimator of CarPresentationView", resultStateId));
                return Task.EmptyTask;
            }
            
            resultStateFinishableAction.FinishableAction = finishableAction;

            Task animationTask = new Task(() =>
            {
                if (this == null)
                {
                    Debug.LogError("CRAS-10056 this");
                    return;
                }
                if (CarAnimator == null)
                {
                    Debug.LogError("CRAS-10056 CarAnimator");
                    return;
                }


                CarAnimator.enabled = true;
                CarAnimator.SetTrigger(transitionName);
            }, resultStateFinishableAction.FinishableAction);

            animationTask.Start();

            return animationTask;
        }

        /// <summary>
        /// Returns the first behaviour whose Id matches, or null when none does.
        /// </summary>
        StateEnteredFinishableAction GetFinishableActionForId(string id)
        {
            StateEnteredFinishableAction resultAction = null;

            StateEnteredFinishableAction[] stateEnteredFinishableActions = CarAnimator.GetBehaviours<StateEnteredFinishableAction>();

            foreach (StateEnteredFinishableAction stateEnteredFinishableAction in stateEnteredFinishableActions)
            {
                if (stateEnteredFinishableAction.Id == id)
                {
                    resultAction = stateEnteredFinishableAction;
                    break;
                }
            }
            return resultAction;
        }
    }
}
