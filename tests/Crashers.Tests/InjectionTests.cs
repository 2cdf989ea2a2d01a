using System.Collections.Generic;
using System.Linq;
using Crashers.Installers.Systems;
using Crashers.IntegrationTests;
using Happy.Messages;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	public class InjectionTests
	{
		// The game's camera test scene: its scene context runs CameraLerpTestInstaller; a clear camera listens to the hub.
		const string CameraScene = @"[
			{""name"": ""SceneContext"", ""components"": {
				""Zenject.CompositionRoot"": {""Installers"": [""SceneContext:CameraLerpTestInstaller""]},
				""Crashers.IntegrationTests.CameraLerpTestInstaller"": {}}},
			{""name"": ""ClearCam"", ""components"": {""Camera"": {},
				""Crashers.ClearCamera"": {""ActiveCamera"": ""ClearCam""}, ""Crashers.AudioListenerController"": {}}}]";
		const string EmptyScene = "[" + Game.SceneContext + "]";

		[Fact]
		public void TheSceneIsInjectedFieldsFirstThenPostInjectThenInitializedWithOneSharedHub()
		{
			DiContainer container = Game.LoadScene("CameraLerpTest", CameraScene);
			container.Bind<IHappyMessengerHub>().ToSingle<HappyMessengerHub>();
			container.Install<CameraManagerInstaller>();
			container.Install<CameraManagerInstaller>(); // installed twice, bound once
			Player.Frame();

			var cameras = container.Resolve<ICameraManager>();
			GameObject clearCam = GameObject.Find("ClearCam");
			Assert.Same(clearCam.GetComponent<Camera>(), cameras.GetCameraOfRole(CameraRole.ClearCamera));
			Assert.Same(cameras.GetCameraOfRole(CameraRole.CarPornPlayer), cameras.ActiveCamera);
			Assert.Same(cameras.ActiveCamera, clearCam.GetComponent<AudioListenerController>().FollowedCamera);
		}

		[Fact]
		public void ToSingleSharesOneInstanceAcrossContractsAndEveryBindingOfAContractIsInItsList()
		{
			DiContainer container = Game.LoadScene("Timers", EmptyScene);
			container.Bind<ITimeProvider>().ToSingle<TimeProvider>();
			container.Bind<ITickable>().ToSingle<TimeProvider>();
			container.Bind<ITickable>().ToSingle<UpdateManager>();
			container.Bind<IFixedTickable>().ToSingle<UpdateManager>();
			container.Bind<IUpdateManager>().ToSingle<UpdateManager>();
			container.Bind<UI_TimerHandler>().ToSingle<UI_TimerHandler>();
			container.Bind<ITickable>().ToSingle<UI_TimerHandler>();
			Player.Frame();

			bool fired = false;
			container.Resolve<UI_TimerHandler>().AddTimer("offer", 1f, () => fired = true);
			Player.Run(1.1f);
			Assert.True(fired);

			List<ITickable> tickables = container.Resolve<List<ITickable>>();
			Assert.Equal(3, tickables.Count);
			Assert.Same(container.Resolve<ITimeProvider>(), tickables[0]);
			Assert.Same(container.Resolve<IUpdateManager>(), tickables[1]);
			Assert.Same(tickables[1], container.Resolve<List<IFixedTickable>>().Single());
			Assert.Empty(container.Resolve<List<IInitializable>>());
			Assert.Throws<ZenjectResolveException>(() => container.Resolve<ITickable>());
		}

		[Fact]
		public void AMissingBindingNamesTheChainOfTypes()
		{
			var container = new DiContainer();
			container.Install<CameraManagerInstaller>();

			var error = Assert.Throws<ZenjectResolveException>(() => container.Instantiate<CameraLerpTest>());
			Assert.Equal("Unable to resolve type 'IHappyMessengerHub' while building object with type 'CameraManager'. "
				+ "Object graph: CameraLerpTest -> CameraManager -> IHappyMessengerHub", error.Message);
			Assert.Equal(error.Message, container.ValidateObjectGraph<CameraLerpTest>().Single().Message);

			container.Bind<IHappyMessengerHub>().ToSingle<HappyMessengerHub>();
			Assert.Empty(container.ValidateObjectGraph<CameraLerpTest>());
		}
	}
}
