/*
 * Names four pages, implicitly numbered zero through three in order.
 */
namespace Crashers {
    public enum DarkWebPages
    {
        Overview,
        Powerups,
        Sponsors,
        MaterialCrafting
    }
}
