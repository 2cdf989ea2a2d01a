/*
 * Static lookup of currency structures by code. Either LoadAndInit overload builds it, from JSON
 * or from a ready dictionary, and each call replaces the previous instance. Instance stays null
 * until the first call.
 */
using System.Collections.Generic;
using Happy.Utils;

public class CurrencyFallback
{
	Dictionary<string,CurrencyStructure> CurrencyData;
	private static CurrencyFallback _this;

	public static CurrencyFallback Instance { get { return _this; } }

	public static void LoadAndInit(string jsonData)
	{
		_this = new CurrencyFallback();
		_this.CurrencyData = JsonUtils.ToObject<Dictionary<string, CurrencyStructure>>(jsonData);
		_this.Init();
	}

	internal static void LoadAndInit(Dictionary<string, CurrencyStructure> dictionary) 
	{
		_this = new CurrencyFallback();
		_this.CurrencyData = dictionary;
		_this.Init();
	}

	void Init()
	{
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown code, so check HasCurrencyStructure first.
	/// </summary>
	internal CurrencyStructure GetCurrencyStructure(string code) { return CurrencyData[code]; }
	internal bool HasCurrencyStructure(string code) { return CurrencyData.ContainsKey(code); }
}
