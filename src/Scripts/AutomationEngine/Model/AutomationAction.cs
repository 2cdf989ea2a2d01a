/*
 * Serializable record of one automation step: Type picks what the step does, and the optional
 * fields (screen, button, wait time, loop count, cheat type, optional flag) supply its arguments.
 * Fields marked OptionalField may be missing from older serialized data without failing
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
[System.Diagnostics.DebuggerDisplay("{Type} [{ScreenName} {ButtonName} {WaitTime}]")]
public class AutomationAction
{
  public enum ActionType
  {
    Click,
    PointerDown,
    Wait,
    Input,
    RaceCheat,
    LoopStart,
    LoopEnd,
    LogProgress,
    StopScript,
    SelectNextCar,
  }

  [OptionalField]
  public string      Comment    ;
  public ActionType  Type       ;
  [OptionalField]
  public string      ScreenName ;
  [OptionalField]
  public string      ButtonName ;
  [OptionalField]
  public float       WaitTime   ;
  [OptionalField]
  public int         LoopCount  ;
  [OptionalField]
  public RaceCheatData.CheatType CheatType  ;
  [OptionalField]
  public bool        Optional   ;

  /// <summary>
  /// Runtime-only counter: it is never written out, so a deserialized action holds zero here.
  /// </summary>
  [NonSerialized]
  public int         Attempts   ;

  /// <summary>
  /// automation action constructor
  /// </summary>
  public AutomationAction()
  {
    Type        = ActionType.Click;
    CheatType   = RaceCheatData.CheatType.NONE;
    WaitTime    = 0;
    LoopCount   = 0;
    Optional    = false;
    Attempts    = 0;
  }
}
