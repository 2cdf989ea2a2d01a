namespace Crashers
{
    // The car dealer screen (asset UI_CarDealer); UICarDealer_Fraction is its view half.
    public class UI_CarDealer : UIScreen
    {
        // A car as the dealer offers it to the player.
        public class CarOffer
        {
            public CarConfig Car;
            public bool Locked;
            public bool Purchased;
            public bool CanAfford;
        }
    }
}
