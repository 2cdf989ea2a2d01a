/// <summary>
/// Runtime progress through a batch; Index starts at -1, before any list position.
/// </summary>
public class BatchScriptRuntimeDetails
{
  public int      Index     = -1;
  public int      Iterator  = 0;
  public int      LoopCount = 0;
}
