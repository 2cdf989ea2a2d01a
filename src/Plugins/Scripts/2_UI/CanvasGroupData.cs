/*
 * A plain data holder that pairs a CanvasGroup with three boolean flags.
 */
using UnityEngine;

namespace Crashers
{
    [Fraction.FractionType]
    public class CanvasGroupData
    {
        public CanvasGroup Group;
        public bool Created;
        public bool Interactable;
        public bool IgnoreParentGroups;
    }
}
