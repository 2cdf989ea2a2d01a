/*
 * Serializable single check used by a conditional action: Type selects what is tested and Value
 * carries its argument as a string, such as a name or index. Expected, true unless set otherwise,
 * is the wanted result.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
[System.Diagnostics.DebuggerDisplay("{Type} [{Value}]")]
public class ConditionalActionCondition
{
  public enum ConditionType
  {
    ScreenNameMatch,
    ButtonIsActive,
    CanvasGroupIsActive,
    ElementIsActive,
    ButtonIsInteractable,
    ActionsRemaining,
    UpgradesRemaining,
    ScriptFinished,
    CanBuyNextCar,
    SelectedGarageIndex,
    RepairCheck,
  }

  [OptionalField]
  public string        Comment   ;
  public ConditionType Type      ;
  public string        Value     ;
  [OptionalField]
  public bool          Expected  = true;
}
