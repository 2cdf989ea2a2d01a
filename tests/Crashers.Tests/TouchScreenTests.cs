/*
 * Builds the race's dev button scene from JSON and checks that a tap on its shift button publishes
 * one gear shift message, sent by the button's ButtonTest component, on the hub bound in the
 * scene's container.
 */
using System.Collections.Generic;
using Happy.Messages;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	public class TouchScreenTests
	{
		// The race's dev buttons: a shift button of the ButtonTest component, in a panel of a canvas.
		const string DevButtons = "[" + Game.SceneContext + @",
			{""name"": ""EventSystem"", ""components"": {""UnityEngine.EventSystems.EventSystem"": {}}},
			{""name"": ""DevCanvas"", ""components"": {""Canvas"": {}}, ""children"": [
				{""name"": ""Panel"", ""children"": [
					{""name"": ""Shift"", ""components"": {""UnityEngine.UI.Image"": {}, ""UnityEngine.UI.Button"": {}, ""Crashers.ButtonTest"": {}},
					 ""children"": [{""name"": ""Label"", ""components"": {""UnityEngine.UI.Text"": {""text"": ""SHIFT""}}}]}]}]}]";

		[Fact]
		public void ATapOnTheShiftButtonPublishesTheGearShift()
		{
			DiContainer container = Game.LoadScene("DevButtons", DevButtons);
			var hub = new HappyMessengerHub();
			// The test's own hub is bound as the instance, so the test listens on the same hub the
			// component publishes to.
			container.Bind<IHappyMessengerHub>().ToInstance(hub);
			Player.Frame();
			var shifts = new List<GearShiftMessageUIButtonPressed>();
			hub.Subscribe<GearShiftMessageUIButtonPressed>(msg => shifts.Add(msg));
			GameObject shift = GameObject.Find("Shift");
			// the scene's wiring of the button to its component
			shift.GetComponent<Button>().onClick.AddListener(shift.GetComponent<ButtonTest>().SendTriggerMessage);

			Assert.True(Phone.Tap("Shift"));
			Assert.Single(shifts);
			// The sender is the component itself, not the button.
			Assert.Same(shift.GetComponent<ButtonTest>(), shifts[0].Sender);
		}
	}
}
