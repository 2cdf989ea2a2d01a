using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// Car animation settings is a Unity asset which inherits from class ScriptableObject. It is intended to be saved in a file
    /// and contain settings for the transitions between CarAnimation states (idle, left and right lane shift)
    /// and the animation modifiers (out-of-control effect).
    /// </summary>
    public class CarAnimationSettings : ScriptableObject, IAnimationSettings
    {

        /// <summary>
        /// Public fields so Unity serializes them into the asset.
        /// </summary>
        public float _BlendTime;
        public CarAnimationTransition[] _Transitions;
        public AnimationModifier[] _Modifiers;

        public float BlendTime
        {
            get
            {
                return _BlendTime;
            }
            set { _BlendTime = value; }
        }

        public AnimationTransitionBase[] Transitions
        {
            get { return _Transitions; }
            set 
            {
                // The cast throws InvalidCastException unless the array really is a
                // CarAnimationTransition[] at runtime.
                _Transitions = (CarAnimationTransition[])value;
            }
        }

        public AnimationModifier[] Modifiers
        {
            get { return _Modifiers; }
            set { _Modifiers = value; }
        }

        /// <summary>
        /// Modifiers is never null after loading, so the modifier count can be read without a
        /// check. Transitions get no such default.
        /// </summary>
        void OnEnable()
        {
            if (_Modifiers == null)
                _Modifiers = new AnimationModifier[0];
        }
    }
}
