/*
 * Effect ids are plain enum values numbered from zero in declaration order, so inserting or
 * removing an entry renumbers every entry after it. Any stored or serialized numeric value then
 * points at a different effect. EffectMetaData maps ids to and from their names through
 * EffectGenerics.
 */
namespace Happy.EffectSystem
{
	/// <summary>
	/// The effects, by the asset id of their prefab, as the EffectGenericsGenerator writes them from the meta data
	/// (Resources/HappyEffects/_HappyMeta.json): sorted by name, None last.
	/// </summary>
	public enum EffectId
	{
		AirfogLeft_01,
		AirfogLeft_02,
		CR_FX_Pfx_BoostBurst_Exhaust_Big,
		CR_FX_Pfx_BoostBurst_Exhaust_Middle,
		CR_FX_Pfx_BoostBurst_Exhaust_Small,
		CR_FX_Pfx_BoostLoop_Exhaust_Big,
		CR_FX_Pfx_BoostLoop_Exhaust_Bigger,
		CR_FX_Pfx_BoostLoop_Exhaust_Middle,
		CR_FX_Pfx_BoostLoop_Exhaust_Small,
		CR_FX_Pfx_BoostLoop_Exhaust_VWerker,
		CR_FX_Pfx_BoostLoop_Wheel,
		CR_FX_Pfx_Dustburst_1,
		CR_FX_Pfx_Dustburst_2,
		CR_FX_Pfx_Explosion_1,
		CR_FX_Pfx_Explosion_2,
		CR_FX_Pfx_Fire_1,
		CR_FX_Pfx_Fire_2,
		CR_FX_Pfx_Fire_3,
		CR_FX_Pfx_Flare_01,
		CR_FX_Pfx_Flare_02,
		CR_FX_Pfx_Fog_01,
		CR_FX_Pfx_Fog_02,
		CR_FX_Pfx_Glassburst_1,
		CR_FX_Pfx_Glassburst_2,
		CR_FX_Pfx_Ped_Armadildo,
		CR_FX_Pfx_Ped_Bastard,
		CR_FX_Pfx_Ped_BurlyChassis,
		CR_FX_Pfx_Ped_EezeeShift,
		CR_FX_Pfx_Ped_Flasher,
		CR_FX_Pfx_Ped_FullAuto,
		CR_FX_Pfx_Ped_Gasso,
		CR_FX_Pfx_Ped_LaneLunger,
		CR_FX_Pfx_Ped_Napalm,
		CR_FX_Pfx_Ped_Repulse,
		CR_FX_Pfx_Ped_RingOfSteel,
		CR_FX_Pfx_Ped_RodOfIron,
		CR_FX_Pfx_Ped_Teleport,
		CR_FX_Pfx_Ped_TwitchSwitcher,
		CR_FX_Pfx_Shardburst_1,
		CR_FX_Pfx_Shardburst_2,
		CR_FX_Pfx_Sparkburst_1,
		PFXCarUpdateSparks,
		PFXSpeedlines,
		PFXSpeedlines_Boost,
		PFXSpeedlines_GeneralSpeed,
		PFXSpeedlines_PowerUp,
		/// <summary>
		/// None comes after all 46 effects, so its value is 46. Its value therefore also equals the
		/// number of real effects.
		/// </summary>
		None
	}
}
