using System;
using System.Collections.Generic;
using System.Linq;

namespace Happy.Utils
{
	/// <summary>
	/// Finds a name that no element of a collection has yet.
	/// </summary>
	public static class UniqueNameGenerator
	{
		/// <summary>
		/// Returns <paramref name="desiredName"/> if no element is named so; otherwise the first of
		/// <paramref name="makeUnique"/>(<paramref name="desiredName"/>), called again and again, that no element is named.
		/// </summary>
		public static string GetUniqueNameForElement<T>(IEnumerable<T> elements, Func<T, string> getName, Func<string, string> makeUnique, string desiredName)
		{
			HashSet<string> taken = new HashSet<string>(elements.Select(getName));
			string name = desiredName;
			while (taken.Contains(name))
			{
				name = makeUnique(desiredName);
			}
			return name;
		}
	}
}
