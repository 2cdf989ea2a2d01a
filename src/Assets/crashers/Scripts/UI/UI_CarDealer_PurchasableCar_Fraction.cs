/*
 * Drives one slot in the dealer's car row. Setup fills the slot from an offer or hides it, and
 * animator bools show unlocked, owned, selected and equipped. Selecting a slot whose car the
 * highlight star flagged marks that car as seen.
 */
using Crashers;
using Happy.UI;
using UnityEngine;

public class UICarDealer_PurchasableCar_Fraction : MonoBehaviour
{
    public HappyButton	Button;
    public HappyImage	CarImage;
    public Animator		MainAnimator;
    public HappySpriteSelector	CarImageSelector;

    [SerializeField]
    private UI_HighlightStar HighlightStar;

    private string CarId;
    private bool HighlightedCar;

    public void Setup(UI_CarDealer.CarOffer carOffer)
    {
        // Hide away if car is null
        gameObject.SetActive(carOffer != null);
        if (carOffer == null)
            return;

        CarId = carOffer.Car.CarId;

        // Remembers whether the star flagged this car, so only flagged cars are marked seen when
        // selected.
        HighlightedCar = HighlightStar.ShowCarHighlight(carOffer.Car.CarId);
        // Setup animation states
        MainAnimator.SetBool("Unlocked", !carOffer.Locked);
        MainAnimator.SetBool("Owned", carOffer.Purchased);
    }

    public void SetSelected(bool selected)
    {
        MainAnimator.SetBool("Selected", selected);
        if (selected)
        {
            SetUnlockedCarSeen();
        }
    }

    public void SetEquipped(bool equipped)
    {
        MainAnimator.SetBool("Equipped", equipped);
    }

    private void SetUnlockedCarSeen()
    {
        if (HighlightedCar)
        {
            HighlightStar.SetUnlockedCarSeen(CarId);
        }
    }
}
