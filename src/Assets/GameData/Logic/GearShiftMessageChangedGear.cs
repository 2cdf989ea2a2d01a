using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The car shifted to another gear, with the timing of the shift.
    /// </summary>
    public class GearShiftMessageChangedGear : HappyMessageBase
    {
        public GearShiftTiming Timing;
        public int CarGear;

        public GearShiftMessageChangedGear(object sender, GearShiftTiming timing, int carGear) : base(sender)
        {
            Timing = timing;
            CarGear = carGear;
        }
    }
}
