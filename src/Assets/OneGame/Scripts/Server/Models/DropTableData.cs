/*
 * Drop table entry whose amount is fixed when Min equals Max.
 */
using System;


namespace Crashers {
  public class DropTableData {
    public string Type;
    public string Name;
    public int Min;
    public int Max;

    public bool IsFixedAmount { get { return Min == Max; } }
  }
}
