/*
 * Binds a developer tab's input fields and one toggle to pedestrian and track-spacing values on
 * the injected dev settings. Show activates the tab, attaches listeners that parse each control's
 * value and write it straight into the settings, then copies the current settings into the
 * controls. Hide deactivates the tab and strips those listeners. Show and Hide are expected to
 * alternate, since every Show adds one more listener to each control.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers.UI
{
  public class UI_Dev_Peds : MonoBehaviour, IUITab
  {
    [SerializeField]
    InputField Txt_TrackWidth;
    [SerializeField]
    InputField Txt_DistanceToFirst;
    [SerializeField]
    InputField Txt_DistanceToLast;
    [SerializeField]
    InputField Txt_DistanceBetween;
    [SerializeField]
    Toggle Chk_UsePedGroups;
    [SerializeField]
    InputField Txt_PedsPerGroup;
    [SerializeField]
    InputField Txt_PedGroupRadius;
    [SerializeField]
    InputField Txt_PedGroupPadding;
    [SerializeField]
    InputField Txt_PedGroupStretching;

    /// <summary>
    /// Filled by Zenject; every listener and LoadSettings read or write through it, so the tab
    /// cannot work until injection has run.
    /// </summary>
    [Inject]
    IDevSettings DevSettings;

    public void Show()
    {
      gameObject.SetActive(true);
      // Listeners are attached before LoadSettings. Assigning isOn there can raise onValueChanged,
      // which only writes the same flag back into the settings.
      AttachEvents();
      LoadSettings();
    }

    public void Hide()
    {
      gameObject.SetActive(false);
      DetachEvents();
    }

    private void AttachEvents() {
      // onEndEdit fires when editing finishes, not on each keystroke. float.Parse throws on text
      // that is not a number, such as an empty field, and the setting then keeps its old value.
      Txt_TrackWidth.onEndEdit.AddListener((txt) => { DevSettings.TrackWidth = float.Parse(txt); });
      Txt_DistanceToFirst.onEndEdit.AddListener((txt) => { DevSettings.DistanceToFirstInteractable = float.Parse(txt); });
      Txt_DistanceToLast.onEndEdit.AddListener((txt) => { DevSettings.DistanceBetweenLastInteractableAndCrash = float.Parse(txt); });
      Txt_DistanceBetween.onEndEdit.AddListener((txt) => { DevSettings.DistanceBetweenInteractables = float.Parse(txt); });
      Chk_UsePedGroups.onValueChanged.AddListener((isOn) => { DevSettings.UsePedestrianGroups = isOn; });
      // The group size is the only integer setting, so a decimal entry like 2.5 fails to parse
      // here.
      Txt_PedsPerGroup.onEndEdit.AddListener((txt) => { DevSettings.PedsPerGroup = int.Parse(txt); });
      Txt_PedGroupRadius.onEndEdit.AddListener((txt) => { DevSettings.PedGroupRadius = float.Parse(txt); });
      Txt_PedGroupPadding.onEndEdit.AddListener((txt) => { DevSettings.PedGroupPadding = float.Parse(txt); });
      Txt_PedGroupStretching.onEndEdit.AddListener((txt) => { DevSettings.PedGroupStretch = float.Parse(txt); });
    }

    private void DetachEvents() {
      // RemoveAllListeners clears only listeners added from script, so any set up in the Inspector
      // survive Hide.
      Txt_TrackWidth.onEndEdit.RemoveAllListeners();
      Txt_DistanceToFirst.onEndEdit.RemoveAllListeners();
      Txt_DistanceToLast.onEndEdit.RemoveAllListeners();
      Txt_DistanceBetween.onEndEdit.RemoveAllListeners();
      Chk_UsePedGroups.onValueChanged.RemoveAllListeners();
      Txt_PedsPerGroup.onEndEdit.RemoveAllListeners();
      Txt_PedGroupRadius.onEndEdit.RemoveAllListeners();
      Txt_PedGroupPadding.onEndEdit.RemoveAllListeners();
      Txt_PedGroupStretching.onEndEdit.RemoveAllListeners();
    }

    private void LoadSettings() {
      Txt_TrackWidth.text = DevSettings.TrackWidth.ToString();
      Txt_DistanceToFirst.text = DevSettings.DistanceToFirstInteractable.ToString();
      Txt_DistanceToLast.text = DevSettings.DistanceBetweenLastInteractableAndCrash.ToString();
      Txt_DistanceBetween.text = DevSettings.DistanceBetweenInteractables.ToString();
      Chk_UsePedGroups.isOn = DevSettings.UsePedestrianGroups;
      Txt_PedsPerGroup.text = DevSettings.PedsPerGroup.ToString();
      Txt_PedGroupRadius.text = DevSettings.PedGroupRadius.ToString();
      Txt_PedGroupPadding.text = DevSettings.PedGroupPadding.ToString();
      Txt_PedGroupStretching.text = DevSettings.PedGroupStretch.ToString();
    }
  } 
}
