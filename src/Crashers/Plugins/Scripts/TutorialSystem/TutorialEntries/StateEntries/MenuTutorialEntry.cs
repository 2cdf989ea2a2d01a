/*
 * Offers an empty StartTree entry point marked as a Fraction function.
 */
using UnityEngine;

namespace Crashers
{
    public class MenuTutorialEntry : MonoBehaviour
    {
        // Fraction API
        [Fraction.FractionFunction]
        public void StartTree()
        {

        }
    }
}
