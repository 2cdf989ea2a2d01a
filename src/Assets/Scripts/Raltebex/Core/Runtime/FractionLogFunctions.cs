/*
 * Script function that routes a message to the Feedback log, warning or error call according to
 * the chosen LogType.
 */
using Happy.Feedback_;

namespace Raltebex
{
    public static class LogFunctions
    {
        public enum LogType
        {
            Log,
            Warning,
            Error
        }

        [FractionFunction(Category = "Utilities/Log")]
        public static void FeedbackLog(string message, LogType type)
        {
            string category = message;

            // Only the three declared LogType values are handled; any other value logs nothing.
            switch(type)
            {
                case LogType.Log:
                    Feedback.Log(category, message);
                    break;
                case LogType.Warning:
                    Feedback.Warning(category, message);
                    break;
                case LogType.Error:
                    Feedback.Error(category, message);
                    break;
            }
            
        }
    }
}
