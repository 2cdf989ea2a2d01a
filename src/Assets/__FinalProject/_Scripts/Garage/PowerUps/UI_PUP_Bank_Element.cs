/*
 * Draws one power-up cell in the garage bank. The same component serves two roles: a list entry,
 * which uses the ring and charge count, and an equipped slot, which uses the equipped ring. The
 * isElementEquipped flag picks the role. SetUI stores the item and state, then sets colours,
 * visibility, the title id and an active or inactive icon for that state. Init wires the tap
 * callback once and then calls SetUI. InitEquipped and Unequip switch a cell to the empty-slot
 * look or back to the owned look.
 */
using Crashers;
using Happy.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_PUP_Bank_Element : MonoBehaviour
{
    public enum UI_PUP_STATE
    {
        NOT_OWNED = 0,
        OWNED = 1,
        EQUIPPED = 2
    }

    /// <summary>
    /// Invoked with the item stored at tap time and this cell. It has no null check, so it must be
    /// assigned before the button can be pressed.
    /// </summary>
    public Action<IPowerItemInfo, UI_PUP_Bank_Element> OnTap { get; internal set; } 

    public UI_PUP_STATE State = UI_PUP_STATE.NOT_OWNED;
    public bool IsElementEquipped = false;
    public IPowerItemInfo ItemInfo;

    public Color CircleHighlightColor;
    public Color CircleNonHighlightColor;

    public Color ValueTextHighlightColor;

    public Color TextNameHighlightColor;
    public Color TextNameNonHighlightColor;
    public Color TextNameNonEquippedColor;

    public Color NameBgHighlightColor;
    public Color NameBgNonHighlightColor;

    public Color IconHighlightColor;
    public Color IconNonHighlightColor;
    public float IconNonEquippedSaturationValue;


    public Button Button;
    public Image CategoryIcon;

    public Image RingImage;
    public Text NameText;
    public LocalizedText NameLocText;
    public Text ValueText;
    public Image NameBgImage;
    public Image PUPIcon;
    public Happy.UI.HappySpriteSelector PUPIconSelector;
    public Image EquippedRing;

    /// <summary>
    /// Makes sure the click listener is added only once, however many times Init runs.
    /// </summary>
    private bool firstSetup = true;

    internal void SetUI(IPowerItemInfo _itemInfo, UI_PUP_STATE state, bool isElementEquipped)
    {
        State = state;
        IsElementEquipped = isElementEquipped;
        ItemInfo = _itemInfo;

        string iconId = null;

        // Local copy of the item's charges. The EQUIPPED branch lowers it for display only, and
        // the item is not changed.
        var numCharges = _itemInfo.Charges;

        switch (state)
        {
            case UI_PUP_STATE.NOT_OWNED:
                // An owned or equipped item uses the "_Active" sprite, and one that isn't owned
                // uses "_Inactive".
                iconId = _itemInfo.IconId + "_Inactive";
                NameText.color = TextNameNonEquippedColor;
                NameBgImage.color = NameBgNonHighlightColor;
                PUPIcon.color = IconNonHighlightColor;

                if (!isElementEquipped)
                {
                    RingImage.color = CircleNonHighlightColor;
                    ValueText.color = TextNameNonEquippedColor;
                    // A list entry for an item that isn't owned never shows a charge count.
                    ValueText.gameObject.SetActive(false);
                }
                else
                {
                    EquippedRing.color = CircleNonHighlightColor;
                    PUPIcon.gameObject.SetActive(false);
                    NameText.gameObject.SetActive(false);
                }

                break;

            case UI_PUP_STATE.OWNED:
                iconId = _itemInfo.IconId + "_Active";
                NameText.color = TextNameNonHighlightColor;
                NameBgImage.color = NameBgNonHighlightColor;
                PUPIcon.color = IconHighlightColor;

                if (!isElementEquipped)
                {
                    RingImage.color = CircleNonHighlightColor;
                    ValueText.color = TextNameNonHighlightColor;
                    // Zero charges hides the count instead of showing 0.
                    if (numCharges > 0)
                    {
                        ValueText.text = numCharges.ToString();
                        ValueText.gameObject.SetActive(true);
                    }
                    else
                    {
                        ValueText.gameObject.SetActive(false);
                    }
                }
                else
                {
                    EquippedRing.color = CircleNonHighlightColor;
                    PUPIcon.gameObject.SetActive(false);
                    NameText.gameObject.SetActive(false);
                }
                break;

            case UI_PUP_STATE.EQUIPPED:
                iconId = _itemInfo.IconId + "_Active";
                NameText.color = TextNameHighlightColor;
                NameBgImage.color = NameBgHighlightColor;
                PUPIcon.color = IconHighlightColor;

                // The equipped branch shows one less than the item's charges. For example, 3
                // charges shows 2, and 1 charge hides the count.
                numCharges--;

                if (!isElementEquipped)
                {
                    RingImage.color = CircleHighlightColor;
                    ValueText.color = ValueTextHighlightColor;
                    if (numCharges > 0)
                    {
                        ValueText.text = numCharges.ToString();
                        ValueText.gameObject.SetActive(true);
                    }
                    else
                    {
                        ValueText.gameObject.SetActive(false);
                    }
                }
                else
                {
                    EquippedRing.color = CircleHighlightColor;
                    PUPIcon.gameObject.SetActive(true);
                    NameText.gameObject.SetActive(true);
                }
                break;
        }

        NameLocText.SetTextId(_itemInfo.LocalizedTitleId);
        PUPIconSelector.SetInstant(iconId);
    }

    internal void Init(IPowerItemInfo powerItemInfo, UI_PUP_STATE _elementState, bool isElementEquipped)
    {
        // An equipped-slot cell that already shows an equipped item ignores later Init calls, so
        // its look can't be overwritten by list refreshes.
        if (State == UI_PUP_STATE.EQUIPPED && IsElementEquipped)
        {
            return;
        }

        if (firstSetup)
        {
            Button.onClick.AddListener(() =>
            {
                // The lambda reads ItemInfo when tapped, not when added, so taps report whatever
                // item the last SetUI stored.
                OnTap(ItemInfo, this);
            });
            firstSetup = false;
        }
        SetUI(powerItemInfo, _elementState, isElementEquipped);
    }

    internal void InitEquipped()
    {
        // Empty-slot look: the equipped ring is dimmed, the icon and name are hidden, the category
        // icon is shown and the plain ring is disabled.
        EquippedRing.gameObject.SetActive(true);
        EquippedRing.color = CircleNonHighlightColor;
        PUPIcon.gameObject.SetActive(false);
        NameText.gameObject.SetActive(false);
        CategoryIcon.gameObject.SetActive(true);
        RingImage.enabled = false;
        NameBgImage.color = NameBgNonHighlightColor;
    }

    internal void Unequip()
    {
        // With no charges left, the cell keeps its current look instead of reverting to OWNED.
        if (ItemInfo.Charges > 0)
        {
            SetUI(ItemInfo, UI_PUP_STATE.OWNED, false);
        }
    }
}
