/*
 * Shows one selectable star per weight class and passes the player's weight class pick on to the
 * car dealer. When injection completes, Init scrolls the snap view to the account's current weight
 * class and gives each star its weight class. Each per-class button method funnels into
 * SelectWeightclass, which writes the choice to the injected UserAccount before
 * UI_WeightclassSelection moves on, so the dealer sees the new value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Crashers.GameStates;
using Happy.Localization;
using Happy.Messages;
using Happy.Feedback_;
using Happy.UI;
using Zenject;

namespace Crashers
{
public class UIWeightclassSelection_Fraction : MonoBehaviour 
{
    [Inject] private UserAccount UserAccount;

    public UI_WeightclassSelection UI_WeightclassSelection;
    public HappyHorizontalScrollSnap ScrollSnap;

    [SerializeField]
    private List<UI_HighlightStar> HighlightStars;
    #region Init
    [PostInject]
	private void Init()
	{
		ConnectEvents();
        // The snap page is looked up by the enum's name, so page identifiers must match
        // WeightClass member names such as "Light".
        ScrollSnap.Select(UserAccount.CurrentlySelectedWeightClass.ToString(), false, false);
        HighlightWeightclass();
	}

    /// <summary>
    /// Stars receive consecutive WeightClass values in list order, starting at Light; a null entry
    /// is skipped without using up a class, so [star, null, star] gives Light and then the value
    /// after Light.
    /// </summary>
    private void HighlightWeightclass()
    {
        WeightClass currentWeightclass = WeightClass.Light;
        foreach (UI_HighlightStar star in HighlightStars)
        {
            if (star != null)
            {
                star.ShowWeightclassHighlight(currentWeightclass);
                currentWeightclass++;
            }
        }
    }

    void OnDestroy()
    {
        DisconnectEvents();
    }
	private void ConnectEvents()
	{
	}
	private void DisconnectEvents()
	{
	}
	#endregion


    /// <summary>
    /// The class is stored on the account before continuing, so the dealer screen opened by
    /// ContinueToCarDealer can read it.
    /// </summary>
    public void SelectWeightclass(WeightClass weightclass)
    {
        UserAccount.SelectedCarDealerWeightclass = weightclass;
        UI_WeightclassSelection.ContinueToCarDealer();

    }
    public void SelectWeightclass_Light()
    {
        SelectWeightclass(WeightClass.Light);
    }

    public void SelectWeightclass_Middle()
    {
        SelectWeightclass(WeightClass.Middle);
    }

    public void SelectWeightclass_Heavy()
    {
        SelectWeightclass(WeightClass.Heavy);
    }

    public void SelectWeightclass_Superheavy()
    {
        SelectWeightclass(WeightClass.Superheavy);
    }

    public void SelectWeightclass_Cruiser()
    {
        SelectWeightclass(WeightClass.Cruiser);
    }
}
}
