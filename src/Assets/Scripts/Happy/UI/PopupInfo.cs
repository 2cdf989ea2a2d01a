/*
 * Holds the serializable settings of one popup, edited in the inspector as items of
 * HappyPopupDictionary's list.
 */
using System.Collections.Generic;
using Happy.UI;
using UnityEngine;

namespace Crashers {

[System.Serializable]
public class PopupInfo {

    public enum PopupType { None, Normal, Error, Success, DailyBonus }

    /// <summary>
    /// HappyPopupDictionary stores this entry under this key, and a null or empty Id leaves the
    /// entry out of its lookups.
    /// </summary>
    [SerializeField] public string Id;
    [SerializeField] public PopupType Type;
    [SerializeField] public string AssetId;
    [SerializeField] public string TitleId;
    [SerializeField] public string MessageId;
    [SerializeField] public string ExplicitMessageId;
    [SerializeField] public List<string> ExtraTextIds;
    [SerializeField] public List<string> PopupButtonTextIds;
    [SerializeField] public HappySpriteDictionary SpriteDictionary;
    [SerializeField] public List<string> SpriteIds;
    [SerializeField] public List<SingleMaterialInfo> MaterialsData;
    [SerializeField] public DarkwebMaterialOfferData MaterialOfferData;
    [SerializeField] public string TargetLoaderId;
}
}
