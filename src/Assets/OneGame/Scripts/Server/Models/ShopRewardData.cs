/*
 * Describes a shop reward made of currency, PUps, materials, cars or crates, with image ids picked
 * from amount tiers. SplitRewards breaks a mixed reward into Single rewards of one item each.
 * GetFilledDataForSingleReward builds one reward of a given type from the first non-empty
 * category. Each constructor fills only its own category and leaves the others null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Crashers {
  public class ShopRewardData {

    public enum ShopRewardType {
      Crate,
      Single,
      Multi
    }

    public ShopRewardType RewardType;
    public Currency Currency;
    public Dictionary<string, MaterialData> Materials;
    // actually Dictionary<string, Mod>, but its not converted to the right model in PlayerServerData.InitReward()
    // so it stays a string Key, int value kind of Dictionary
    public Dictionary<string, int> PUps;
    public List<CarConfigValues> Cars;
    public int Experience;

    public string CrateImgId;
    public string RewardImgId;
    public List<string> Crates;

    public ShopRewardData() {
    }

    public ShopRewardData(Currency currency, ShopRewardType type, string crateImg = "") {
      Currency = currency;
      RewardType = type;
      CrateImgId = crateImg;

      // Soft currency decides the image when it is above 0; otherwise hard currency does, even
      // when that is 0.
      if (currency.SoftCurrency > 0) {
        RewardImgId = GenerateCreditImgId(currency.SoftCurrency);
      } else {
        RewardImgId = GenerateGoldImgId(currency.HardCurrency);
      }
    }

    /// <summary>
    /// RewardImgId stays null; the dictionary is stored by reference, not copied.
    /// </summary>
    public ShopRewardData(Dictionary<string, int> pups, ShopRewardType type, string crateImg = "") {
      PUps = pups;
      RewardType = type;
      CrateImgId = crateImg;
    }

    public ShopRewardData(string carId, ShopRewardType type, string crateImg = "") {
      Cars = new List<CarConfigValues>();
      var car = new CarConfigValues();
      car.CarId = carId;
      Cars.Add(car);

      RewardType = type;
      // The car id itself serves as the image id.
      RewardImgId = carId;
      CrateImgId = crateImg;
    }

    public List<ShopRewardData> SplitRewards() {
      List<ShopRewardData> splittedRewards = new List<ShopRewardData>();

      // add additional currency
      if (Currency != null) {
        // Soft and hard currency become separate rewards, and either is skipped when 0, so 500
        // soft and 20 hard yield two entries.
        if (Currency.SoftCurrency > 0) {
          var newCurrency = new Currency( Currency.SoftCurrency, 0 );
          ShopRewardData newData = new ShopRewardData( newCurrency, ShopRewardType.Single, string.Empty );
          splittedRewards.Add( newData );
        }
        if (Currency.HardCurrency > 0) {
          var newCurrency = new Currency( 0, Currency.HardCurrency );
          ShopRewardData newData = new ShopRewardData( newCurrency, ShopRewardType.Single, string.Empty );
          splittedRewards.Add( newData );
        }
      }

      // PUp types
      if (PUps != null) {
        // One Single reward per PUp entry, keeping its key and count.
        foreach (var pup in PUps) {
          ShopRewardData newData = new ShopRewardData( new Dictionary<string, int> { { pup.Key, pup.Value } }, ShopRewardType.Single, string.Empty );
          splittedRewards.Add( newData );
        }
      }

      // cars
      if (Cars != null) {
        foreach (var car in Cars) {
          ShopRewardData newData = new ShopRewardData( car.CarId, ShopRewardType.Single, string.Empty );
          splittedRewards.Add( newData );
        }
      }

      // Order is soft, hard, PUps, then cars. Materials, Experience and Crates are not carried
      // over, and an empty reward gives an empty list.
      return splittedRewards;
    }

    string GetCrateImg() {
      return "Crate_1_ImgId";
    }

    public string GenerateCreditImgId(int amount) {
      int[] creditThresholds = new int[] { 10000, 35000, 75000, 170000, 480000, 1000000 };

      string baseCode = "Credits_";
      string suffix = "_ImgId";

      return GetCodeIdFromAmount(baseCode, suffix, creditThresholds, amount);
    }

    public string GenerateGoldImgId(int amount) {
      int[] goldThresholds = new int[] { 300, 500, 1100, 2500, 7000, 16000 };

      string baseCode = "Gold_";
      string suffix = "_ImgId";

      return GetCodeIdFromAmount(baseCode, suffix, goldThresholds, amount);
    }

    private string GetCodeIdFromAmount(string baseCode, string suffix, int[] thresholds, int amount) {
      var result = baseCode + "1" + suffix;

      // Keeps the last tier whose threshold the amount reaches, so thresholds must ascend and hold
      // at least six values. For example, 80000 credits passes 10000, 35000 and 75000, giving
      // "Credits_3_ImgId"; amounts below the first threshold also get tier 1.
      for (int index = 0; index < 6; index++) {
        if (amount >= thresholds[index])
          result = baseCode + (index + 1) + suffix;
      }

      return result;
    }

    public ShopRewardData GetFilledDataForSingleReward(ShopRewardData.ShopRewardType shopRewardType, string crateImg = "") {
      // Overwrites this instance's RewardType and CrateImgId before building the result.
      RewardType = shopRewardType;
      CrateImgId = crateImg;

      ShopRewardData singleReward = null;

      // Priority is PUps, then currency, then the first car only; the result shares the PUps
      // dictionary or Currency object with this instance.
      if (PUps != null && PUps.Keys.ToList().Count > 0) {
        // pups
        singleReward = new ShopRewardData( PUps, shopRewardType, crateImg );
      } else if (Currency != null && (Currency.SoftCurrency > 0 || Currency.HardCurrency > 0)) {
        // currency
        singleReward = new ShopRewardData( Currency, shopRewardType, crateImg );
      } else if (Cars != null && Cars.Count > 0) {
        // Car
        singleReward = new ShopRewardData( Cars[0].CarId, shopRewardType, crateImg );
      } else {
        throw new Exception( "ShopRewardData->FillForSingleReward: original reward (this) seems to be empty!" );
      }

      return singleReward;
    }
  }
}
