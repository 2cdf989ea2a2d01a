/*
 * Declares LocationId, an empty class with no members or behavior.
 */
namespace Assets.Scripts.ZoneMap
{
    class LocationId
    {
        
    }
}
