/*
 * Serializable definition of a named automation script, which holds either its own action list or
 * references to other scripts to run as a batch, plus conditional actions and a two-slot currency
 * award. CompareTo lets a list of scripts be sorted by type and then by name.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

[Serializable]
[System.Diagnostics.DebuggerDisplay("{Type}: {Name}")]
public class AutomationScript : IComparable<AutomationScript>
{
  public enum ScriptType
  {
    Action,
    Batch,
    Unlisted
  }

  public ScriptType                              Type                      ;
  public string                                  Name                      ;
  [OptionalField]
  public string                                  ProgressStatus            ;
  [OptionalField]
  public int[]                                   CurrencyToAward           = new int[2];
  [OptionalField]
  public List<string>                            ImportConditionalActions ;
  [OptionalField]
  public List<ConditionalAction>                 ConditionalActions        ;
  [OptionalField]
  public List<AutomationAction>                  Actions                   ;
  [OptionalField]
  public List<BatchScriptReference>              BatchScripts              ;

  public int CompareTo(AutomationScript pScript)
  {
    if (pScript.Type == Type)
    {
      // Same type: order by name with culture-sensitive string comparison; a null Name on this
      // script throws.
      return Name.CompareTo(pScript.Name);
    }
    else
    {
      // Different types: the enum difference is reversed, so higher values sort first. For
      // example, this Action (0) against a Batch (1) returns 1, placing Unlisted, then Batch, then
      // Action.
      return pScript.Type - Type;
    }
  }
}
