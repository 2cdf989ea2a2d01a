namespace Crashers
{
    /// <summary>
    /// StatMods are used to modify the value of one or more stats.
    /// </summary>
    public struct StatMod
    {
        /// <summary>
        /// Removal matches Value by exact float equality, so add and remove must use the same mod.
        /// </summary>
        public StatId StatId;
	    public StatModType ModType;
	    public float Value;

        public StatMod(StatId statId, StatModType modType, float value)
        {
            StatId = statId;
            ModType = modType;
            Value = value;
        }

	    public StatMod(StatMod otherMod)
	    {
		    StatId = otherMod.StatId;
		    ModType = otherMod.ModType;
		    Value = otherMod.Value;
	    }
    };
}
