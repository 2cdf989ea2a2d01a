/*
 * Lists five item states; Purchasable is zero, so it's the default.
 */
namespace Crashers {
    public enum DarkWebPowerItemState
    {
        Purchasable,
        Processing,
        Locked,
        Active,
        CategoryLocked
    }
}
