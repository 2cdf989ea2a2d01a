/*
 * Helpers for price strings: one reduces a displayed price to digits and a dot separator, the
 * other formats an amount as currency for a culture.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Crashers
{
	public static class CurrencyStripper 
	{

		public static void StripCurrencyConvertToFloat( ref string originalString )
		{
			// Keeps only digits, dots and commas, then turns commas into dots, e.g. "€1,99"
			// becomes "1.99". The string is changed through ref, and no number is parsed.
			Regex rgx = new Regex("[^.,0-9]+");
			
			originalString = rgx.Replace( originalString, string.Empty );
			
			if( originalString.Contains(",") )
			{
				originalString = originalString.Replace(',','.');
			}
		}

		public static string GetLocalisedPrice( string pCurrency , float pAmount )
		{
			string returnString = string.Empty;
			CultureInfoStainless localeInfo = CultureInfoStainless.GetCultureInfo ( pCurrency );
			returnString = string.Format( pAmount.ToString( "C" , localeInfo.NumberFormat ) );
			// Only for the ja-JP culture name are backslashes in the formatted text replaced with
			// ¥.
			if( localeInfo.Name == "ja-JP" )	//Japanese
			{
				returnString = returnString.Replace('\\','¥');
			}
			return returnString;
		}

	}
}
