/// <summary>
/// Defines a three-value lock state, where an unlocked item is either new or old. Also defines a
/// generic contract for querying, setting and bulk-updating that state for each identifier, whose
/// type must implement IConvertible.
/// </summary>
public enum UnlockState
{
	Locked,
	UnlockedNew,
	UnlockedOld
}


public interface IUnlockSystem<UnlockId> where UnlockId : System.IConvertible
{
	bool IsUnlocked(UnlockId unlockId);
	bool IsUnlockedNew(UnlockId unlockId);
	bool IsUnlockedOld(UnlockId unlockId);
	bool IsLocked(UnlockId unlockId);

	UnlockState GetUnlockState(UnlockId unlockId);

	void Unlock(UnlockId unlockId);
	void Lock(UnlockId unlockId);

	void MarkUnlockAsOld(UnlockId unlockId);
	void SetUnlockState(UnlockId unlockId, UnlockState state);

	void UpdateExternalUnlocks(System.Collections.Generic.List<UnlockId> unlocks);
}
