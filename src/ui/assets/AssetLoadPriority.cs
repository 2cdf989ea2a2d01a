namespace Crashers
{
    /// <summary>
    /// How long the asset loader may let the main thread sleep between load steps (its MainThreadSleepTime).
    /// </summary>
    public static class AssetLoadPriority
    {
        public const int Immediate = 0;
    }
}
