using System;

namespace Happy.EffectSystem.Internal
{
	/// <summary>
	/// The meta data of one effect: the full name of its Effect class and the effects it is composed of.
	/// </summary>
	[Serializable]
	public class EffectMetaDataEntrySerialized
	{
		public string EffectType;
		public string[] Dependencies;
	}
}
