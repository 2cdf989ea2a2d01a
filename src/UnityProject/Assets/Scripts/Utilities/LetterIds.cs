/*
 * Holds sixteen string constants whose values spell their own names exactly, so callers pass a
 * compile-checked key instead of typing a literal; changing a value changes the table key that
 * gets looked up.
 */
namespace RaceGlobals
{
    /// <summary>
    /// Localisation ids of the texts the game shows in its system popups (each id is the key in the localisation table).
    /// </summary>
    public static class LetterIds
    {
        public const string UI_OK = "UI_OK";
        public const string UI_NAH = "UI_NAH";
        public const string UI_BTN_CONTINUE = "UI_BTN_CONTINUE";
        public const string ERROR = "ERROR";
        /// <summary>
        /// From here the keys come in pairs: each title-like id is followed by a partner whose name
        /// ends in BODY, Message or MESSAGE.
        /// </summary>
        public const string UI_MAINTENANCE = "UI_MAINTENANCE";
        public const string UI_MAINTENANCE_BODY = "UI_MAINTENANCE_BODY";
        public const string UI_VERSION_MISMATCH = "UI_VERSION_MISMATCH";
        public const string UI_VERSION_MISMATCH_BODY = "UI_VERSION_MISMATCH_BODY";
        public const string Connection_Error_Title = "Connection_Error_Title";
        public const string Connection_Error_Message = "Connection_Error_Message";
        public const string Session_Expired_Title = "Session_Expired_Title";
        public const string Session_Expired_Message = "Session_Expired_Message";
        public const string SERVER_ERROR_HEADER = "SERVER_ERROR_HEADER";
        public const string SERVER_ERROR_MESSAGE = "SERVER_ERROR_MESSAGE";
        public const string UI_MAIN_OUTDATED_QUIT = "UI_MAIN_OUTDATED_QUIT";
        public const string UI_POPUP_QUIT = "UI_POPUP_QUIT";
    }
}
