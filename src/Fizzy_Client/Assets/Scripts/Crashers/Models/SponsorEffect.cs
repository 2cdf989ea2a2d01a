/*
 * Data shapes for a sponsor effect: its type, the currencies it targets and a boost multiplier.
 * Enum values are written and read by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace Crashers
{
	public class TargetCurrency
	{
		#region LogicVariables

		[JsonConverter(typeof(StringEnumConverter))]
		public CurrencyId Type { get; set; }

		#endregion
	}

	public class SponsorEffect
	{
		#region LogicVariables

		[JsonConverter(typeof(StringEnumConverter))]
		public SponsorEffectType Type { get; set; }

		public List<TargetCurrency> TargetCurrencies { get; set; }

		public float CurrencyBoostMultiplier { get; set; }

		#endregion
	}
}
