/*
 * Looks up PopupInfo entries by Id through a dictionary built from the serialized list on first
 * access and then kept. Later list edits are not seen, and SetPopup changes only the dictionary,
 * not the list.
 */
using System.Collections.Generic;
using Happy.UI;
using UnityEngine;

namespace Crashers {
[CreateAssetMenu(order = 520)]
public class HappyPopupDictionary : ScriptableObject {

    Dictionary<string, PopupInfo> _PopupDictionary;
    Dictionary<string, PopupInfo> PopupDictionary
    {
        get
        {
            if (_PopupDictionary == null)
            {
                _PopupDictionary = new Dictionary<string, PopupInfo>(PopupInfos.Count);
                for (int i = 0; i < PopupInfos.Count; i++)
                {
                    var popup = PopupInfos[i];
                    // Entries with no Id are skipped, and a repeated non-empty Id makes Add throw
                    // during the build.
                    if (popup.Id == null || popup.Id == string.Empty)
                        continue;
                    _PopupDictionary.Add(popup.Id, popup);
                }
            }
            return _PopupDictionary;
        }
    }

    [SerializeField]
    List<PopupInfo> PopupInfos = new List<PopupInfo>();

    public PopupInfo GetPopup(string id)
    {
        // Throws KeyNotFoundException for an unknown id; TryGetPopup, GetPopupOrNull and HasPopup
        // avoid that.
        return PopupDictionary[id];
    }

    public bool TryGetPopup(string id, out PopupInfo popupInfo)
    {
        return PopupDictionary.TryGetValue(id, out popupInfo);
    }

    public PopupInfo GetPopupOrNull(string id)
    {
        PopupInfo result = null;
        PopupDictionary.TryGetValue(id, out result);
        return result;
    }

    public bool HasPopup(string id)
    {
        return PopupDictionary.ContainsKey(id);
    }

    public void SetPopup(string id, PopupInfo popupInfo)
    {
        PopupDictionary[id] = popupInfo;
    }
}
}
