/*
 * Loads one crash's balance values by reading a JSON TextAsset from Resources at
 * CrashBalanceValues/CrashValues/ plus the crash name, then deserializing it with Json.NET. A
 * missing asset throws NotSupportedException.
 */
using UnityEngine;



using Happy;
using Happy.Extensions;
using Happy.Feedback_;

using Newtonsoft.Json;

namespace Crashers {
	public class CrashDataLoader : ICrashDataLoader
	{
		public CrashDataLoader ()
		{
		}

		public BalanceCrashValues LoadCrash (string crashTypeName)
		{
			string path = GetPathName () + crashTypeName;

			TextAsset textAsset = Resources.Load<TextAsset> (path);
			if (textAsset == null) {
				throw new System.NotSupportedException ("Can't find file for CrashType: " + crashTypeName + "! Loading aborted.");
			}

			string jsonData = textAsset.text;
			return JsonConvert.DeserializeObject<BalanceCrashValues> (jsonData);
		}

		private string GetPathName ()
		{
            return "CrashBalanceValues/CrashValues/";
		}

        
	}
}
