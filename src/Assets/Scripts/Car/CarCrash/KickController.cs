namespace Crashers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Happy.Feedback_;

    /// <summary>
    /// Sits on a car and plays the kicks of a crash (the winner's or the loser's kick list of the chosen crash file) one
    /// after another: each kick waits its delay, then pushes the car's main body and its parts with its global force at the
    /// kick rig point (a child named after the KickRigPosition) and switches its effects; when the last kick is done,
    /// OnKickFinished is raised.
    /// </summary>
    public class KickController : MonoBehaviour
    {
        private const string LOG_TAG = "KickController";

        public event Action OnKickFinished = delegate { };

        /// <summary>
        /// The number of kicks of the current kick list done so far.
        /// </summary>
        public int CurrentKickIndex { get; private set; }

        private Coroutine KickRoutine;

        public void Kick(List<KickValues> kicks, CarView view, ICarModel model)
        {
            if (KickRoutine != null)
            {
                StopCoroutine(KickRoutine);
            }
            CurrentKickIndex = 0;
            KickRoutine = StartCoroutine(Co_Kick(kicks, view, model));
        }

        private IEnumerator Co_Kick(List<KickValues> kicks, CarView view, ICarModel model)
        {
            foreach (KickValues kick in kicks)
            {
                if (kick.Delay > 0f)
                {
                    yield return new WaitForSeconds(kick.Delay);
                }

                ApplyKick(kick, view);
                CurrentKickIndex++;
            }

            Feedback.Log(LOG_TAG, model.Role + " finished " + CurrentKickIndex + " kicks");
            KickRoutine = null;
            OnKickFinished();
        }

        private void ApplyKick(KickValues kick, CarView view)
        {
            Vector3 force = new Vector3(kick.GlobalKickX, kick.GlobalKickY, kick.GlobalKickZ);
            Transform kickRigPoint = GetKickRigPoint(kick.KickRigPosition);

            view.MainBody.Rigidbody.AddForceAtPosition(force, kickRigPoint.position);
            view.AddForceToAllCarPartsAtPoint(force, kickRigPoint);

            if (kick.TriggeredPS == null)
            {
                return;
            }
            foreach (var location in kick.TriggeredPS)
            {
                foreach (var effect in location.Value)
                {
                    view.SetEffectActivationAtLocation(effect.Key, effect.Value, location.Key);
                }
            }
        }

        private Transform GetKickRigPoint(KickRigPosition position)
        {
            Transform point = transform.Find(position.ToString());
            if (point == null)
            {
                Feedback.Warning(LOG_TAG, "Kick rig point '" + position + "' not found, kicking at " + name);
                return transform;
            }
            return point;
        }
    }
}
