/*
 * Keeps unlock states per id in a dictionary; an id with no entry reads as the value TryGetValue
 * writes on a miss, default(UnlockState). Unlock moves a Locked id to UnlockedNew, and
 * MarkUnlockAsOld moves UnlockedNew to UnlockedOld. Lock removes the entry of any id that is not
 * Locked. These guarded calls throw InvalidOperationException on any other transition.
 */
using System;
using System.Collections.Generic;

public class UnlockSystem<UnlockId> : IUnlockSystem<UnlockId> where UnlockId : IConvertible {
  Dictionary<UnlockId, UnlockState> UnlockStates = new Dictionary<UnlockId, UnlockState>();

  public UnlockSystem() {
  }

  public UnlockState GetUnlockState(UnlockId unlockId) {
    UnlockState state = UnlockState.Locked;
    UnlockStates.TryGetValue(unlockId, out state);
    return state;
  }
  
  public void UpdateExternalUnlocks(List<UnlockId> unlocks) {
    // Replaces all state: every listed id becomes UnlockedOld, so earlier UnlockedNew marks are
    // lost, and duplicate ids are added once.
    UnlockStates.Clear();
    foreach (UnlockId unlockId in unlocks) {
      if (!UnlockStates.ContainsKey(unlockId)) {
        UnlockStates.Add(unlockId, UnlockState.UnlockedOld);
      }
    }
  }

  public bool IsLocked(UnlockId unlockId) {
    return GetUnlockState(unlockId) == UnlockState.Locked;
  }

  public bool IsUnlocked(UnlockId unlockId) {
    return !IsLocked(unlockId);
  }

  public bool IsUnlockedNew(UnlockId unlockId) {
    return GetUnlockState(unlockId) == UnlockState.UnlockedNew;
  }

  public bool IsUnlockedOld(UnlockId unlockId) {
    return GetUnlockState(unlockId) == UnlockState.UnlockedOld;
  }

  public void Lock(UnlockId unlockId) {
    if (!IsUnlocked(unlockId)) {
      throw new InvalidOperationException("Can not lock 'unlockId', as it has not been unlocked yet.");
    }
    // Removing the entry, rather than storing Locked, makes the id read as a missing key again.
    UnlockStates.Remove(unlockId);
  }

  public void MarkUnlockAsOld(UnlockId unlockId) {
    if (!IsUnlockedNew(unlockId)) {
      throw new InvalidOperationException("Can not mark '" + unlockId + "' as old, as it is not UnlockedNew.");
    }
    UnlockStates[unlockId] = UnlockState.UnlockedOld;
  }

  public void SetUnlockState(UnlockId unlockId, UnlockState state) {
    // No transition check; adds or overwrites the entry directly.
    UnlockStates[unlockId] = state;
  }

  public void Unlock(UnlockId unlockId) {
    if (!IsLocked(unlockId)) {
      throw new InvalidOperationException("Can not unlock '" + unlockId + "', as it has been unlocked already.");
    }
    UnlockStates[unlockId] = UnlockState.UnlockedNew;
  }
}
