using System.Collections;
using Foundation;

namespace Happy.EffectSystem
{
	/// <summary>
	/// Loads effects (with the effects they depend on) under a loader id and hands out instances of them.
	/// </summary>
	public interface IEffectProvider
	{
		EffectPriority Priority { get; set; }

		Task LoadEffect(EffectId effectId, string loaderId);

		Task LoadEffect(EffectId[] effectIdList, string loaderId);

		void UnloadEffects(string loaderId);

		Effect GetEffect(EffectId effectName);

		void ReleaseEffect(Effect effect);

		IEnumerator WaitForRegister(EffectId effectName);
	}
}
