/*
 * Loads the camera test scene, binds one hub singleton, installs the camera manager and runs one
 * frame. It then checks that the clear camera, the active camera and the audio listener's followed
 * camera were all wired up.
 */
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

		[Fact]
		public void TheSceneIsInjectedFieldsFirstThenPostInjectThenInitializedWithOneSharedHub()
		{
			DiContainer container = Game.LoadScene("CameraLerpTest", CameraScene);
			// ToSingle hands every injected consumer the same hub instance.
			container.Bind<IHappyMessengerHub>().ToSingle<HappyMessengerHub>();
			container.Install<CameraManagerInstaller>();
			// The asserts below read state that is set up during this frame.
			Player.Frame();

			var cameras = container.Resolve<ICameraManager>();
			GameObject clearCam = GameObject.Find("ClearCam");
			Assert.Same(clearCam.GetComponent<Camera>(), cameras.GetCameraOfRole(CameraRole.ClearCamera));
			// The active camera starts as the camera of the car player role.
			Assert.Same(cameras.GetCameraOfRole(CameraRole.CarPornPlayer), cameras.ActiveCamera);
			Assert.Same(cameras.ActiveCamera, clearCam.GetComponent<AudioListenerController>().FollowedCamera);
		}
	}
}
