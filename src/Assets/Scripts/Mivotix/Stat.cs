using System.Collections.Generic;

namespace Crashers
{
    /// <summary>
    /// A Stat is a value within an EntityWithStats that can be modified by StatMods.
    /// </summary>
    public class Stat
    {
        public float BaseValue;
        public List<float> BaseFlatMods = new List<float>();
        public List<float> AdditiveMods = new List<float>();
        public List<float> MultiplicativeMods = new List<float>();
        public List<float> FlatMods = new List<float>();
        public List<float> OverrideMods = new List<float>();

        /// <summary>
        /// This is only updated by Recalculate, so changing BaseValue or a mod list directly leaves
        /// it stale until then.
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// The mod lists are duplicated, so changes to the copy's mods do not reach the original.
        /// </summary>
        public Stat Copy()
        {
            Stat copy = new Stat();
            copy.BaseFlatMods.AddRange(BaseFlatMods);
            copy.AdditiveMods.AddRange(AdditiveMods);
            copy.MultiplicativeMods.AddRange(MultiplicativeMods);
            copy.FlatMods.AddRange(FlatMods);
            copy.OverrideMods.AddRange(OverrideMods);
            copy.BaseValue = BaseValue;
            copy.Value = Value;
            return copy;
        }

        /// <summary>
        /// Recalculate the Value of this stat. The value is calculated using all of the StatMods affecting this stat.
        /// The calculated value can be read anytime after by using the Value property.
        /// </summary>
        public void Recalculate()
        {
            // The most recently added override wins, and every other mod is ignored.
            if (OverrideMods.Count > 0)
            {
                Value = OverrideMods[OverrideMods.Count - 1];
            }
            else
            {
                var baseFlatSum = FloatSum(BaseFlatMods);
                var additiveSum = FloatSum(AdditiveMods);
                var multiplicativeProduct = FloatProduct(MultiplicativeMods);
                var flatSum = FloatSum(FlatMods);

                // With empty lists this gives BaseValue. For example, base 10, base flat 2,
                // additive 0.5, multiplier 2 and flat 1 gives (12 * 1.5) * 2 + 1 = 37.
                Value = ((BaseValue + baseFlatSum) * (1 + additiveSum)) * multiplicativeProduct + flatSum;
            }
        }

        static float FloatSum(List<float> list)
        {
            float sum = 0;
            for (int i = 0; i < list.Count; i++)
            {
                sum += list[i];
            }
            return sum;
        }

        static float FloatProduct(List<float> list)
        {
            float product = 1;
            for (int i = 0; i < list.Count; i++)
            {
                product *= list[i];
            }
            return product;
        }
    }
}
