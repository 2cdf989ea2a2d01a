/*
 * Wraps Unity's static Time values in an instance, so callers can read game time and frame delta,
 * and can read or change the fixed step and time scale. The setters write straight to the engine's
 * global values, so a change affects every reader. Static helpers give Unix seconds and format
 * seconds as a time of day.
 */
using System;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class TimeProvider : ITimeProvider, ITickable
    {
        public float Time
        {
            get { return UnityEngine.Time.time; }
        }

        public float DeltaTime
        {
            get { return UnityEngine.Time.deltaTime; }
        }

        public float FixedDeltaTime
        {
            get { return UnityEngine.Time.fixedDeltaTime; }
            set { UnityEngine.Time.fixedDeltaTime = value; }
        }

        public float TimeScale
        {
            get { return UnityEngine.Time.timeScale; }
            set { UnityEngine.Time.timeScale = value; }
        }

        // The game's clock: the device's time when the game started, then the engine's time since startup.
        static readonly DateTime StartUTC = DateTime.UtcNow.AddSeconds(-UnityEngine.Time.realtimeSinceStartup);

        public static long UnixTimeUTC
        {
            // Start time plus realtime since startup, truncated to whole seconds;
            // realtimeSinceStartup ignores timeScale, so this keeps advancing while the game is
            // paused or slowed.
            get { return (long)Math.Truncate(StartUTC.AddSeconds(UnityEngine.Time.realtimeSinceStartup).Subtract(new DateTime(1970,1,1)).TotalSeconds); }
        }

        public static long UnixTimeLocal
        {
            // Reads the device's local clock, so it differs from UnixTimeUTC by the local UTC
            // offset.
            get { return (long)Math.Truncate(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds); }
        }

        public static DateTime UnixToDateTime(long unixTime)
        {
            return new DateTime(1970, 1, 1).AddSeconds(unixTime);
        }

        public static string ConvertLongToTimeStamp(long longTime)
        {
            DateTime dtm = UnixToDateTime(longTime);
            // Only the time of day is kept: 3725 gives 01:02:05, and 90000 (25 hours) wraps to
            // 01:00:00.
            string retString =   dtm.Hour.ToString("00") + ":" +
                                 dtm.Minute.ToString("00") + ":" +
                                 dtm.Second.ToString("00");
            return retString;
        }

        public void Tick()
        {
        
        }
    }
}
