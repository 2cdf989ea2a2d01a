/*
 * Maps a currency symbol or ISO currency code to the LCID of the first specific culture whose
 * region uses it, and caches each hit in a static dictionary.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Crashers
{
	public static class RegionCodeMapper 
	{
		static readonly Dictionary<string, int> CultureByCode = new Dictionary<string, int>();

		public static int GetCultureLCID( string code )
		{
			// A code not yet cached triggers a scan of all specific cultures. A miss returns -1
			// without caching, so every later call for that code scans again.
			if( CultureByCode.ContainsKey( code ) == false )
			{
				CultureInfo[] cultures = CultureInfo.GetCultures( CultureTypes.SpecificCultures );
				bool found = false;
				
				foreach( CultureInfo culture in cultures )
				{
					if ( culture.LCID == 0x1000 ) continue; // a culture without an LCID of its own (.NET's ICU cultures)
					RegionInfo region = new RegionInfo ( culture.LCID );
					string rCode = region.CurrencySymbol;
					string iSOrCode = region.ISOCurrencySymbol;
					// The local symbol is checked before the ISO code, and culture order settles
					// ties, e.g. "$" maps to whichever dollar-using culture comes first.
					if ( code == rCode )
					{
						CultureByCode.Add( code , culture.LCID );
						found = true;
						break;
					}
					else if( code == iSOrCode )
					{
						CultureByCode.Add( code , culture.LCID );
						found = true;
						break;
					}
				}
				if( !found )
				{
					return -1;
				}
			}
			return CultureByCode[ code ];
		}
	}
}
