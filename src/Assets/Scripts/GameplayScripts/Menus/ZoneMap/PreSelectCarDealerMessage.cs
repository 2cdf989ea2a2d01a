using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The car dealer opens on this weight class (and car, if any).
    /// </summary>
    public class PreSelectCarDealerMessage : HappyMessageBase
    {
        public WeightClass WeightClass;
        public string CarId;

        public PreSelectCarDealerMessage(object sender, WeightClass weightClass, string carId = null) : base(sender)
        {
            WeightClass = weightClass;
            CarId = carId;
        }
    }
}
