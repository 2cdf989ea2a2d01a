/*
 * Serializable entry naming a script for a batch, with its loop count.
 */
using System;

[Serializable]
public class BatchScriptReference
{
  public string Name;

  public int LoopCount;

  public BatchScriptReference()
  {
  }
}
