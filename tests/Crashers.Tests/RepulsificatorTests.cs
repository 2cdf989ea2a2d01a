/*
 * A Plasmaficator beam, run alone from its effect scene, holds its pedestrian id in a shared slot
 * list while it lives, then frees the slot and hides.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Crashers.Tests
{
	public class RepulsificatorTests
	{
		// A beam of the Plasmaficator's effect (Views/CR_FX_Pfx_Ped_Repulse.json) aimed at a pedestrian.
		[Fact]
		public void KeepsItsPedSlotWhileTheEffectLivesThenFreesItAndHides()
		{
			Player.Reset();
			SceneManager.LoadScene("CR_FX_Pfx_Ped_Repulse");
			Player.Frame();
			GameObject effect = SceneManager.GetSceneByName("CR_FX_Pfx_Ped_Repulse").GetRootGameObjects()[0];
			effect.SetActive(true);
			var repulsificator = effect.transform.GetChild(1).GetComponent<RepulsificatorBehaviour>();
			// Both slots start free at -1; Enable is given slot 1 and id 42, so only pedIds[1] is
			// expected to change.
			var pedIds = new List<int> { -1, -1 };

			repulsificator.Enable(1, 42, pedIds);
			Player.Run(1.2f);
			Assert.Equal(42, pedIds[1]);
			Assert.True(repulsificator.gameObject.activeSelf);

			Player.Run(0.5f);
			Assert.Equal(-1, pedIds[1]);
			Assert.False(repulsificator.gameObject.activeSelf);
		}
	}
}
