/*
 * One daily bonus tier, holding a DropTableData list named Days.
 */
using System.Collections.Generic;

namespace Crashers
{
    public class DailyBonusTier
    {
        public List<DropTableData> Days;

        public DailyBonusTier()
        {
            
        }
    }
}
