/*
 * Stores loca tag values by tag and announces every change to subscribers.
 */
using System;
using System.Collections.Generic;
using Happy.Feedback_;

namespace Happy.Localization
{
	public class LocaTagStorage : ILocaTagStorage
	{
		private const string LOG_TAG = "LocaTagStorage";

		public event Action<string> OnLocaTagChanged = tag => { };

		private readonly Dictionary<string, string> Values = new Dictionary<string, string>();

		public void SetLocaTag(string tag, string value)
		{
			Values[tag] = value;
			// The event is raised on every set, even when the value is unchanged.
			OnLocaTagChanged(tag);
		}

		public string GetLoca(string tag)
		{
			string value;
			if (Values.TryGetValue(tag, out value))
			{
				return value;
			}

			Feedback.Warning(LOG_TAG, "No value set for loca tag " + tag);
			return tag;
		}
	}
}
