/*
 * A material stack with id, localisation id, amount, image and rarity. The + and - operators
 * combine two stacks into a new object without changing either operand.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Crashers {
  public class MaterialData {
    public string Id;
    public string LocaId;
    public int Amount;
    public string ImgId;
    public RarityId Rarity;

    public MaterialData() {
    }

    public MaterialData(string id, string locaId, int amount) {
      Id = id;
      LocaId = locaId;
      Amount = amount;
    }

    /// <summary>
    /// JsonIgnore keeps this rarity text out of serialized JSON.
    /// </summary>
    [JsonIgnore]
    public string GetRarityDescription { get { return Rarity.ToString(); } }

    // Overload operator+
    public static MaterialData operator +(MaterialData mats1, MaterialData mats2) {
      if (mats1.Id != mats2.Id) {
        Debug.LogWarning("Adding together MaterialDatas with differend ids. Id-1: " + mats1.Id + " | Id-2: " + mats2.Id + "!");
      }

      // The result takes Id and LocaId from the left operand and leaves ImgId and Rarity at their
      // defaults.
      return new MaterialData(mats1.Id, mats1.LocaId, mats1.Amount + mats2.Amount);
    }

    // Overload operator-
    public static MaterialData operator -(MaterialData mats1, MaterialData mats2) {
      if (mats1.Id != mats2.Id) {
        Debug.LogWarning("Adding together MaterialDatas with differend ids. Id-1: " + mats1.Id + " | Id-2: " + mats2.Id + "!");
      }
      int newAmount = mats1.Amount - mats2.Amount;
      // Differences below zero are clamped, e.g. 5 minus 8 yields 0 rather than -3.
      if (newAmount < 0) {
        Debug.LogWarning("Substracting MaterialData from MaterialData lead to negative amount. Setting to 0.");
        newAmount = 0;
      }

      return new MaterialData(mats1.Id, mats1.LocaId, newAmount);
    }
  }
}
