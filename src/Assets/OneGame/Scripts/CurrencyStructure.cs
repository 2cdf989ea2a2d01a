/*
 * Holds one currency's table entry as plain strings and turns the separator, digit-count and
 * symbol fields into a NumberFormatInfo on first request, which CultureInfoStainless uses for
 * codes with no .NET culture. The format is cached, so changing the fields after the first
 * NumberFormat read has no effect on it.
 */
using System.Linq;
using System.Globalization;
using UnityEngine;

class CurrencyStructure
{
	private NumberFormatInfo _numberFormat;
	public string symbol = string.Empty;
	public string name = string.Empty;
	public string symbol_native = string.Empty;
	public string decimal_digits = string.Empty;
	public string group_separator = string.Empty;
	public string decimal_separator = string.Empty;
	public string rounding = string.Empty;
	public string code = string.Empty;
	public string name_plural = string.Empty;
	public string number_format = string.Empty;

	public string Name { get; internal set; }

	public NumberFormatInfo NumberFormat 
	{
		get 
		{
			// Built once; the invariant culture's format is read-only, so it is cloned into a
			// writable copy before the currency fields are applied.
			if( _numberFormat == null )
			{
				// Fresh clone of the base, english NumberFormat
				_numberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
				// Assign Currency settings as from the table

				// group
				_numberFormat.CurrencyGroupSeparator = group_separator;
				// decimal
				_numberFormat.CurrencyDecimalSeparator = decimal_separator;
				int precission;
				// A missing or non-numeric decimal_digits leaves precission at 0, so "2" gives two
				// currency decimals and "" gives none.
				int.TryParse( decimal_digits, out precission );
				_numberFormat.CurrencyDecimalDigits = precission;
				// currency symbol
				_numberFormat.CurrencySymbol = symbol;
			}

			return _numberFormat;
		}
	}

	public CurrencyStructure( string symbol, string name, string symbol_native, string decimal_digits, string group_separator, string decimal_separator, string rounding, string code, string name_plural, string number_format )
	{
		this.symbol = symbol;
		this.name = name;
		this.symbol_native = symbol_native;
		this.decimal_digits = decimal_digits;
		this.group_separator = group_separator;
		this.decimal_separator = decimal_separator;
		this.rounding = rounding;
		this.code = code;
		this.name_plural = name_plural;
		this.number_format = number_format;
	}
}
