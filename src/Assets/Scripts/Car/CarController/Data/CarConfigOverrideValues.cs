/*
 * Reads one car's override values from a JSON text asset under Resources at CarValues/<asset id>,
 * deserialized with Newtonsoft into a part-data dictionary plus an animator size. GetEmpty gives
 * an instance with an empty part dictionary.
 */
namespace Crashers
{
    using UnityEngine;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Responsible for loading the overriden values for one car
    /// </summary>
    public class CarConfigOverrideValuesLoader
    {
        public CarConfigOverrideValues LoadData(string carAssetID)
        {
            // An asset id of Truck, for example, loads the text asset at CarValues/Truck.
            var path = "CarValues/" + carAssetID;
            var file = Resources.Load<TextAsset>(path);

            // A missing asset throws NotSupportedException, so callers can check
            // TestIfCarValueFileExists with the same id first.
            if (file == null) { throw new System.NotSupportedException("Can't find file for CarValues: " + carAssetID + "! Loading aborted."); }

            var jason = file.text;
            var result = JsonConvert.DeserializeObject<CarConfigOverrideValues>(jason);

            return result;
        }

        public bool TestIfCarValueFileExists(string carAssetID)
        {
            var path = "CarValues/" + carAssetID;
            var file = Resources.Load<TextAsset>(path);           

            return file != null;
        }
    }

    public class CarConfigOverrideValues
    {
        public Dictionary<string, CarPartData> CarPartDataList;
        public float AnimatorCarSize;

        public static CarConfigOverrideValues GetEmpty()
        {
            var emtpyValues = new CarConfigOverrideValues();
            // AnimatorCarSize stays at the float default of 0.
            emtpyValues.CarPartDataList = new Dictionary<string, CarPartData>();
            return emtpyValues;
        }
    }
}
