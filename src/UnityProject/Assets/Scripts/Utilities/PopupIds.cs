namespace RaceGlobals
{
    /// <summary>
    /// Ids of predefined popups (entries of the popup dictionary).
    /// </summary>
    public static class PopupIds
    {
        public const string GenericError = "GenericError";
        public const string BuyShopItemUnsuccessful = "BuyShopItemUnsuccessful";
    }
}
