/*
 * Carries the timing grade of a steam launcher launch as a hub message.
 */
using Happy.Messages;

namespace Crashers
{
    public class SteamLauncherLaunchedMessage : HappyMessageBase
    {
        public SteamLauncherLaunchedMessage (object sender, SteamLauncherTiming timing) : base (sender)
        {
            Timing = timing;
        }

        public SteamLauncherTiming Timing { get; private set; }
    }
}
