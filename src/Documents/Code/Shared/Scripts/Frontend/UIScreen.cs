/*
 * Declares EmptyUIScreen, a UIScreen subclass that adds no members.
 */
using Crashers.GameStates;
using Foundation;
using Happy;
using UnityEngine;

namespace Crashers
{

    public class EmptyUIScreen : UIScreen
    {
    }
}
