namespace Crashers {
    public enum BackButtonRegistrationType
    {
        InitAndDestroy, //should be used in most cases
        Manual, //be careful with usage
        /// <summary>
        /// AUTOMATIC is an alias; it compares equal to InitAndDestroy.
        /// </summary>
        AUTOMATIC = InitAndDestroy
    }
}
