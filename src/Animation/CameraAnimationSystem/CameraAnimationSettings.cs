/*
 * Serializable asset holding the blend time, camera transitions and modifiers, exposed through
 * IAnimationSettings. The Transitions setter accepts only arrays whose runtime type is
 * CameraAnimationTransition[]; others throw InvalidCastException. OnEnable replaces a null
 * modifier array with an empty one.
 */
using UnityEngine;

namespace Crashers
{
	public class CameraAnimationSettings : ScriptableObject, IAnimationSettings
    {
        public float _BlendTime;
        public CameraAnimationTransition[] _Transitions;
        public AnimationModifier[] _Modifiers;

        public float BlendTime
        {
            get
            {
                return _BlendTime;
            }

            set
            {
                _BlendTime = value;
            }
        }

        public AnimationTransitionBase[] Transitions
        {
            get
            {
                return _Transitions;
            }

            set
            {
                _Transitions = (CameraAnimationTransition[])value;
            }
        }

        public AnimationModifier[] Modifiers 
        {
            get
            {
                return _Modifiers;
            }

            set
            {
                _Modifiers = value;
            }
        }

        private void OnEnable()
        {
            if (_Modifiers == null)
            {
                _Modifiers = new AnimationModifier[0];
            }
        }
    }
}
