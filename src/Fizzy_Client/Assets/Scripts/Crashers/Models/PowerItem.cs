/*
 * Plain record of a power item: id, charges, category and type.
 */
using System;

namespace Crashers
{
    public class PowerItem
    {
        public string Id;
        public float Charges;
        public int Category;
        public PowerItemType Type;
    }
}
