/*
 * Serializable group of conditions tied to a list of actions. ActionIndex_Current records the
 * runtime position in Actions; it starts at -1 and is not serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
[System.Diagnostics.DebuggerDisplay("{Comment}]")]
public class ConditionalAction
{
  /// <summary>
  /// For identification purpose within json
  /// </summary>
  [OptionalField]
  public String                       Comment             ;
  
  public List<ConditionalActionCondition> Conditions        ;
  
  public List<AutomationAction>       Actions             ;
  
  [NonSerialized]
  public int                          ActionIndex_Current = -1;
}
