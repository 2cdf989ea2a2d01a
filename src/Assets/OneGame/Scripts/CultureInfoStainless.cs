/*
 * Resolves a currency or region code to a display name plus a NumberFormatInfo. It prefers the
 * .NET culture for the code's LCID, and otherwise uses a CurrencyStructure loaded into
 * CurrencyFallback. Codes found in neither place, and fallback entries whose number_format is
 * null, are logged and resolved as "USD" instead.
 */
using UnityEngine;
using System.Globalization;
using Crashers;

class CultureInfoStainless
{
	public string Name { get; internal set; }
	public NumberFormatInfo NumberFormat { get; internal set; }

	public CultureInfoStainless( string _name, NumberFormatInfo _numberFormat )
	{
		Name = _name;
		NumberFormat = _numberFormat;
	}

	internal static CultureInfoStainless GetCultureInfo( string code )
	{
		// Get cultureinfo
		string cultureName = string.Empty;
		NumberFormatInfo numberFormatInfo;

		// A positive LCID means the mapper knows a .NET culture for the code; zero or negative
		// falls through to the fallback table.
		int cultureLCID = RegionCodeMapper.GetCultureLCID( code );
		if( cultureLCID > 0 )
		{
			// try with .NET's cultureinfo
			CultureInfo cultureInfo = CultureInfo.GetCultureInfo( cultureLCID );
			cultureName = cultureInfo.Name;
			numberFormatInfo = cultureInfo.NumberFormat;
		}
		else if( CurrencyFallback.Instance.HasCurrencyStructure( code ) == true )
		{
			// try with the "loaded numberformat" settings
			CurrencyStructure str = CurrencyFallback.Instance.GetCurrencyStructure( code );
			if( str.number_format != null )
			{
				cultureName = str.Name;
				numberFormatInfo = str.NumberFormat;
			}
			else
			{
				Debug.LogError( "The culture " + code + " is in the JSON but doesn't have a numberformat!" );
				return GetCultureInfo( "USD" );
			}
		}
		else
		{
			Debug.LogError( "The culture " + code + " is neither in the json nor in the cultureinfo system!" );
			return GetCultureInfo( "USD" );
		}

		return new CultureInfoStainless( cultureName, numberFormatInfo );
	}
}
