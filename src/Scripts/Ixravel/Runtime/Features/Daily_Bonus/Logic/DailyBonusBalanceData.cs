/*
 * Holds the daily bonus balance as a list of tiers.
 */
using System.Collections.Generic;

namespace Crashers
{
    public class DailyBonusBalanceData
    {
        public List<DailyBonusTier> Tiers;

        public DailyBonusBalanceData()
        {
            
        }
    }
}
