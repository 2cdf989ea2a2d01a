namespace Crashers
{
    public static class FrontEndVersion
    {
        public const int SAVEGAME_VERSION = 5025;    // e.g. 3721 for 37.21 savegame version / will be converted into a string
        public const int FRONTEND_VERSION = 19000;    // e.g. 19-050 for 19.050 front end version / will be converted into a string
        /// <summary>
        /// BUILD_VERSION is a const alias that always equals FRONTEND_VERSION, so changing one
        /// changes both.
        /// </summary>
        public const int BUILD_VERSION = FRONTEND_VERSION;

    }

    public enum GameStateTransitionType
    {
        Simple,
        Interleaved,
        Preloading,
        LoadingScreen,
        InteractiveLoadingScreen,
    }
}
