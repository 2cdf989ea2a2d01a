/*
 * Small string helpers that replace only the first occurrence of a substring, wrap text in double
 * quotes, or upper-case the first character.
 */
using System;

namespace Happy.Utils
{
	public static class StringUtils
	{
		public static string ReplaceFirst(string text, string search, string replace)
		{
			int pos = text.IndexOf(search);
			if (pos < 0)
			{
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}

		public static string Quote(string unquoted)
		{
			return "\"" + unquoted + "\"";
		}

		public static string Capitalize(string str)
		{
			return str.Substring(0, 1).ToUpper() + str.Substring(1);
		}
	}
}
