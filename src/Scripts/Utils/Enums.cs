/*
 * Extension checks on InteractableType. IsPowerup is true for every type except None, Pedestrian
 * and EmptyPedestrian, so EmptyPowerup also counts; IsEmpty matches only None.
 */
using Happy.Random;
using Crashers.PowerUps;

namespace Crashers
{
    public static class InteractableTypeExtensions
    {
        public static bool IsPowerup(this InteractableType self) 
        {
            return self != InteractableType.None &&
            self != InteractableType.Pedestrian &&
            self != InteractableType.EmptyPedestrian;
        }

        public static bool IsEmpty(this InteractableType self)
        {
            return self == InteractableType.None;
        }
    }

}
