// Stand-in for the GameSparks server and SDK (GameSparks.Core): the base of the typed responses, a view of the
// response's JSON (its "error", "scriptData" and other fields).
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSTypedResponse
	{
		protected readonly GSData response;

		public GSTypedResponse(GSData response) { this.response = response ?? new GSData(); }

		public GSData BaseData { get { return response; } }

		public string JSONString { get { return response.JSON; } }

		public bool HasErrors { get { return response.ContainsKey("error"); } }

		public GSData Errors { get { return response.GetGSData("error"); } }

		public GSData ScriptData { get { return response.GetGSData("scriptData"); } }

		/// <summary>The objects of a list field, each seen through make.</summary>
		protected IEnumerable<T> List<T>(string name, System.Func<GSData, T> make)
		{
			List<T> result = new List<T>();
			List<GSData> list = response.GetGSDataList(name);
			if (list != null) foreach (GSData item in list) result.Add(make(item));
			return result;
		}
	}
}
