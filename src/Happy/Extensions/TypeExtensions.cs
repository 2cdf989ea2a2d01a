/*
 * Tells whether a Type is exactly System.String.
 */
using System;

namespace Happy.Extensions
{
	public static class TypeExtensions
	{
		public static bool IsString(this Type type)
		{
			return type == typeof(string);
		}
	}
}
