using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Crashers.Tests
{
	public class RepulsificatorTests
	{
		const string View = @"{""name"": ""Repulsificator"", ""active"": false,
			""components"": {""RepulsificatorBehaviour"": {""Particles"": ""Repulsificator/Pfx""}},
			""children"": [{""name"": ""Pfx"", ""components"": {""ParticleSystem"": {""loop"": false, ""duration"": 1, ""startLifetime"": 0.5}}}]}";

		[Fact]
		public void KeepsItsPedSlotWhileTheEffectLivesThenFreesItAndHides()
		{
			Player.Reset();
			Game.WriteView("Repulsificator", View);
			SceneManager.LoadScene("Repulsificator");
			Player.Frame();
			var repulsificator = SceneManager.GetSceneByName("Repulsificator").GetRootGameObjects()[0].GetComponent<RepulsificatorBehaviour>();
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
