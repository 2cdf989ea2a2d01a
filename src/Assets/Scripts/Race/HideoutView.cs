/*
 * Gives the current world position of a serialized marker transform, read fresh on each access.
 */
using UnityEngine;

namespace Crashers
{
    public class HideoutView : MonoBehaviour
    {
        [SerializeField]
        private Transform CarPositionObject;

        public Vector3 CarPosition
        {
            get { return CarPositionObject.position; }
        }
    }
}
