/*
 * Serves crash data to the crash views: a DynamicCrashValues instance set from outside, and
 * balance values loaded through the injected ICrashDataLoader. Every request loads again; only
 * ManuallyChooseCrash stores its result, and until it runs GetCrashValuesOfChosenCrash returns
 * null.
 */
using System.Collections.Generic;

namespace Crashers {
	public class CrashDataProvider : ICrashDataProvider
	{
		public DynamicCrashValues DynamicCrashValues { get; set; }

		private ICrashDataLoader CrashDataLoader;

		private BalanceCrashValues ChosenBalanceCrashValues;

		private string CurrentCrashToUse;

		public CrashDataProvider (ICrashDataLoader crashDataLoader)
		{
			this.CrashDataLoader = crashDataLoader;
		}


		public BalanceCrashValues GetCrashValuesOfChosenCrash ()
		{
			return ChosenBalanceCrashValues;
		}

		public void ManuallyChooseCrash (string crashName)
		{
			ChosenBalanceCrashValues = CrashDataLoader.LoadCrash (crashName);
		}

		public BalanceCrashValues GetCrashValuesOfType (string crashName)
		{
			BalanceCrashValues data = CrashDataLoader.LoadCrash (crashName);

			return data;
		}

		/// <summary>
		/// Loads three files per CrashFile entry, in entry order, naming each as the entry's id
		/// with _S, _M or _L appended. For example, two entries give six loads. A car id missing
		/// from Crashes throws KeyNotFoundException.
		/// </summary>
		public BalanceCrashValues[] GetAllCrashValuesOfWeightClass (string carId, CrashBalanceValues data)
		{
			if(!data.Crashes.ContainsKey(carId)) {
				throw new System.Collections.Generic.KeyNotFoundException("Cannot find key: " + carId + " in CrashBalanceValues");
			}
			List<CrashFile> crashFiles = data.Crashes[carId];
			List<string> crashNames = new List<string> ();

			foreach (CrashFile crashFile in crashFiles) {
				crashNames.Add (crashFile.CrashFileId + "_S");
				crashNames.Add (crashFile.CrashFileId + "_M");
				crashNames.Add (crashFile.CrashFileId + "_L");
			}

			BalanceCrashValues[] crashes = new BalanceCrashValues[crashNames.Count];
			for (int i = 0; i < crashNames.Count; ++i) {
				crashes [i] = GetCrashValuesOfType (crashNames [i]);
			}

			return crashes;
		}

		/// <summary>
		/// Returns the file id of the winner's entry whose CarId matches the loser, or else the
		/// winner's first entry. An unknown winner id or an empty list throws.
		/// </summary>
		public string GetCrashName (string winnerCarId, string loserCarId, CrashBalanceValues data)
		{
			string result;

			CrashFile crash = data.Crashes [winnerCarId].Find((x) => { return x.CarId == loserCarId; });

			if (crash == null) {
				result = data.Crashes [winnerCarId] [0].CrashFileId;
			} else {
				result = data.Crashes [winnerCarId].Find((x) => { return x.CarId == loserCarId; }).CrashFileId;
			}

			return result;
		}

		/// <summary>
		/// Camera data always comes from the crash file named override_crash.
		/// </summary>
		public FollowCameraBalanceData LoadFollowCameraBalanceData ()
		{
			return CrashDataLoader.LoadCrash ("override_crash").FollowCameraData;
		}
	}
}
