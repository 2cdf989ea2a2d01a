using System;
using System.Linq;
using UnityEngine;

namespace Raltebex
{
	/// <summary>
	/// A base class for serializable literals.
	/// </summary>
	/// 
	/// <remarks>
	/// Why is this needed?
	/// 
	/// You cannot serialize several types directly,
	/// including <c>object</c> and <c>Type</c>, which
	/// makes it impossible to serialize the original
	/// literals directly.
	/// </remarks>
	[Serializable]
	public class LiteralValue
	{
		/// <summary>
		/// Enums are accepted separately in IsSupportedType, so no enum type is listed here.
		/// SupportedTypes hands out this same array, so a change made through it affects every
		/// caller.
		/// </summary>
		private static Type[] _types = new Type[]
		{
			typeof(Color),
			typeof(Vector2),
			typeof(Vector3),
			typeof(Vector4),
			typeof(int),
			typeof(long),
			typeof(float),
			typeof(double),
			typeof(string),
			typeof(bool)
		};

		/// <summary>
		/// Primitive types supported by the engine.
		/// </summary>
		public static Type[] SupportedTypes
		{
			get { return _types; }
		}

		/// <summary>
		/// Whether or not a type is natively supported by Fraction.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool IsSupportedType(Type type)
		{
			// Any enum counts. Otherwise the match is exact, so derived types and nullables such
			// as int? are rejected. A null type throws.
			return type.IsEnum || SupportedTypes.Contains(type);
		}
	}
}
