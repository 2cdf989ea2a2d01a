/*
 * Describes one upgrade level for a car slot, read from JSON through ZenjectCreationConverter,
 * with car id, slot and max level excluded from JSON. It resolves its discount material ids
 * through the balance data's id map. It builds preview stats by applying its stat mods to a clone
 * of the car's stats taken from the user account.
 */
using Happy.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Crashers
{
    [JsonConverter(typeof(ZenjectCreationConverter<CarUpgrade>))]
    public class CarUpgrade
    {
        public enum SlotType
        {
            Power,
            Armor,
            Handling,
            Carma
        };

        [JsonIgnore]
        public string CarId;

        [JsonIgnore]
        public SlotType Slot;

        public string AssetId;

        public int Level;

        [JsonIgnore]
        public int MaxLevel;
        public List<StatMod> StatMods;

        public Price Cost;
        public string UpgradeId;
        public string UpgradeDescriptionId;

        //List contains dictionaries to provide better readability for customizing json files.
        public Dictionary<string, string>[] DiscountMaterials;

        /// <summary>
        /// Both dependencies come from the constructor, and DiscountMaterialIds and Stats need
        /// them.
        /// </summary>
        [JsonIgnore]
        private UserAccount UserAccount;

        [JsonIgnore]
        private IBalanceDataProvider BalanceDataProvider;

        public CarUpgrade(UserAccount userAccount, IBalanceDataProvider balanceDataProvider)
        {
            UserAccount = userAccount;
            BalanceDataProvider = balanceDataProvider;
        }

        /// <summary>
        /// Reads only the first dictionary's values, so DiscountMaterials needs at least one entry.
        /// Each id is looked up as given, then with an M prefix; for example, 12 missing but M12
        /// present yields M12's mapped string. An id found neither way is logged and left out.
        /// </summary>
        public List<string> DiscountMaterialIds
        {
            get
            {
                var result = new List<string>();
                List<string> materialIntIds = DiscountMaterials[0].Values.ToList();
                foreach (string materialId in materialIntIds)
                {
                    if (!BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds.ContainsKey(materialId))
                    {
                        string adjustedId = "M" + materialId;
                        if (!BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds.ContainsKey(adjustedId))
                        {
                            Debug.LogError("The material int id " + materialId + " was not found in the front end JSON data.");
                            continue;
                        }
                        else
                        {
                            result.Add(BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds[adjustedId]);
                        }
                    }
                    else
                    {
                        result.Add(BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds[materialId]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Slot is formatted by its enum name; for example, car A, Armor, level 3 gives
        /// Upgrade_A_Armor_3.
        /// </summary>
        public string ShortCode
        {
            get
            {
                return string.Format("Upgrade_{0}_{1}_{2}", CarId, Slot, Level);
            }
        }

        /// <summary>
        /// Builds a new object on every read. The mods go onto a clone, so the account's car config
        /// is not altered.
        /// </summary>
        public CarStats Stats
        {
            get
            {
                CarConfig carConfig = UserAccount.GetCarConfig(CarId);
                CarStats stats = carConfig.Stats.Clone();

                foreach (var statMod in StatMods)
                {
                    stats.AddStatMod(statMod);
                }

                return stats;
            }
        }
    }
}
