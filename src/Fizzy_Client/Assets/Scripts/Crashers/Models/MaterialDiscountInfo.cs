/*
 * Works out the percentage discount an upgrade gets from the materials the player owns. The
 * constructor counts how many of each required material are needed, then computes
 * DiscountInPercent once. CalculateDiscount can be called again to reflect later changes in the
 * owned materials dictionary.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{
    public class MaterialDiscountInfo
    {
        public readonly float DiscountInPercent;
        public readonly List<SingleMaterialInfo> RequiredMaterials;

        private Dictionary<string, MaterialData> OwnedMaterials;
        private MaterialDiscountBalanceData MaterialDiscountBalanceData;

        //dictionary containing the discount materials and their respective counts required for the upgrade
        private readonly Dictionary<SingleMaterialInfo, int> SortedRequiredMaterials;

        public MaterialDiscountInfo(List<SingleMaterialInfo> requiredMaterials, Dictionary<string, MaterialData> ownedMaterials, MaterialDiscountBalanceData materialDiscountBalanceData)
        {
            RequiredMaterials = requiredMaterials;
            OwnedMaterials = ownedMaterials;
            MaterialDiscountBalanceData = materialDiscountBalanceData;

            //sorting the required Materials to extract different types and counts:

            SortedRequiredMaterials = new Dictionary<SingleMaterialInfo, int>();
            // Materials that are equal as dictionary keys merge into one entry with a count; for
            // example, the same material listed twice gives a count of 2.
            RequiredMaterials.ForEach(element =>
            {
                if (!SortedRequiredMaterials.ContainsKey(element))
                {
                    SortedRequiredMaterials.Add(element, 1);
                }
                else
                {
                    SortedRequiredMaterials[element]++;
                }
            });

            DiscountInPercent = CalculateDiscount();
        }

        /// <summary>
        /// Each rarity's share per material works out to MaxDiscount times its worth, divided by
        /// the sum of count times worth over all rarities, so owning a full set reaches
        /// MaxDiscount. For example, MaxDiscount 30 with two required of a worth-1 rarity and one
        /// of a worth-2 rarity gives a sum of 4 and shares of 7.5 and 15. Owning one of the first
        /// and the other scores 7.5 plus 15, which is 22.5.
        /// </summary>
        public float CalculateDiscount()
        {
            //count the required materials per rarity:
            Dictionary<RarityId, int> rarityAmountDict = new Dictionary<RarityId, int>();
            foreach (SingleMaterialInfo materialInfo in RequiredMaterials)
            {
                if (!rarityAmountDict.ContainsKey((RarityId)materialInfo.Rarity))
                {
                    rarityAmountDict.Add((RarityId)materialInfo.Rarity, 1);
                }
                else
                {
                    rarityAmountDict[(RarityId)materialInfo.Rarity] = rarityAmountDict[(RarityId)materialInfo.Rarity] + 1;
                }
            }

            //calculate how much a single material does contribute to the discount:

            Dictionary<RarityId, float> ddPartPerRarity = new Dictionary<RarityId, float>();

            foreach (KeyValuePair<RarityId, int> pair in rarityAmountDict)
            {
                float singleMaterialContributionInPercent = MaterialDiscountBalanceData.MaxDiscount / (GetSumRarities(rarityAmountDict) / (pair.Value * MaterialDiscountBalanceData.GetWorth(pair.Key)));
                singleMaterialContributionInPercent = singleMaterialContributionInPercent / pair.Value;
                ddPartPerRarity.Add(pair.Key, singleMaterialContributionInPercent);
            }

            float sum = 0.0f;

            foreach (KeyValuePair<SingleMaterialInfo, int> pair in SortedRequiredMaterials)
            {
                // A material counts only if it is owned with a positive amount. It counts at least
                // once and at most as many times as required.
                if (OwnedMaterials.ContainsKey(pair.Key.Id) && OwnedMaterials[pair.Key.Id].Amount > 0)
                {
                    sum += ddPartPerRarity[(RarityId)pair.Key.Rarity] * Mathf.Clamp(OwnedMaterials[pair.Key.Id].Amount, 1, pair.Value);
                }
            }

            // The final clamp keeps the result between 0 and MaxDiscount.
            return Mathf.Clamp(sum, 0, MaterialDiscountBalanceData.MaxDiscount);
        }

        /// <summary>
        /// The result is the divisor for every rarity's share.
        /// </summary>
        private float GetSumRarities(Dictionary<RarityId, int> rarityAmountDict)
        {
            //calculates the sum of all materials available and their worth in percent:
            float sumOfRarities = 0.0f;
            foreach (KeyValuePair<RarityId, int> pair in rarityAmountDict)
            {
                sumOfRarities += pair.Value * MaterialDiscountBalanceData.GetWorth(pair.Key);
            }
            return sumOfRarities;
        }
    }
}
