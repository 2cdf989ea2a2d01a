/*
 * Base for status effects; its helpers pass stat-mod changes unchanged to the entity's own
 * AddStatMod and RemoveStatMod.
 */
namespace Crashers
{
    public class StatusEffectBase
    {
        protected void AddStatMod(IEntityWithStats entity, StatId statId, StatModType modType, float value)
        {
            entity.AddStatMod(statId, modType, value);
        }

        protected void RemoveStatMod(IEntityWithStats entity, StatId statId, StatModType modType, float value)
        {
            entity.RemoveStatMod(statId, modType, value);
        }
    }
}
