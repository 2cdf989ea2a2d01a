using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The crash of a car is over.
    /// </summary>
    public class CrashFinishedMsg : HappyMessageBase
    {
        /// <summary>
        /// The role of the car whose crash ended, as given to the constructor.
        /// </summary>
        public CarProvider.CarRole Role;

        public CrashFinishedMsg(object sender, CarProvider.CarRole role) : base(sender)
        {
            Role = role;
        }
    }
}
