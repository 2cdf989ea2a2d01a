/*
 * Closes the zone-map car-select popup whenever a pointer is pressed down on this UI object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crashers.FractionReplacmenets
{
public class UIZoneMapCarSelect_OutsidePanel_Fraction : MonoBehaviour, IPointerDownHandler 
{
    public UI_ZoneMap_CarSelect UI_ZoneMap_CarSelect;
    
    public void OnPointerDown(PointerEventData eventData)
    {
        UI_ZoneMap_CarSelect.ClosePopup();
    }
}
}
