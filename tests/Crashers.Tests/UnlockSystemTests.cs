/*
 * Checks an unlock system's states for int keys: locked, new and old unlocks, the errors when a
 * step is repeated, and the server's list replacing local unlocks.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Crashers.Tests
{
	public class UnlockSystemTests
	{
		[Fact]
		public void AnUnlockIsNewUntilMarkedOldAndCannotBeUnlockedTwice()
		{
			var unlocks = new UnlockSystem<int>();
			Assert.True(unlocks.IsLocked(7));
			unlocks.Unlock(7);
			Assert.True(unlocks.IsUnlockedNew(7));
			Assert.Throws<InvalidOperationException>(() => unlocks.Unlock(7));
			unlocks.MarkUnlockAsOld(7);
			Assert.True(unlocks.IsUnlockedOld(7));
			Assert.Throws<InvalidOperationException>(() => unlocks.MarkUnlockAsOld(7));
		}

		[Fact]
		public void TheServersUnlocksReplaceTheLocalOnesAsOld()
		{
			var unlocks = new UnlockSystem<int>();
			unlocks.Unlock(1);
			// The duplicate 2 in the server's list must not throw, unlike a second local Unlock of
			// the same key.
			unlocks.UpdateExternalUnlocks(new List<int> { 2, 2 });
			Assert.True(unlocks.IsLocked(1));
			Assert.True(unlocks.IsUnlockedOld(2));
		}
	}
}
