/*
 * Opens popups over the booted hideout, through the popup helper or the message hub. Each test
 * checks, by the rendered screen, the state machines and canvas input, that the popup shows and
 * then closes. The quit confirm puts the hideout machine in its popup state and blocks hideout
 * input until it is answered.
 */
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Happy.Messages;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// Popups and loading screens, from the hideout the start reaches.
	public class PopupTests
	{
		static IGameStateMachine<HideoutStateId> Hideout(DiContainer container)
		{
			return container.Resolve<IGameStateMachine<HideoutStateId>>();
		}

		[Fact]
		public void TheQuitConfirmOpensOverTheHideoutAndItsTwoAnswersCloseItOrQuit()
		{
			DiContainer container = Game.BootToHideout();
			PopupSystemUtils popups = container.Resolve<PopupSystemUtils>();
			CanvasGroup hideout = GameObject.Find("UI_Hideout_Overview").GetComponent<CanvasGroup>();

			popups.ShowQuitPopup();
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("UI_Popup_2ButtonText"), 5f));
			Assert.Equal(HideoutStateId.GenericPopup, Hideout(container).CurrentStateId);
			Assert.False(hideout.interactable);
			Assert.Contains("== UI_Popup_2ButtonText ==\n  \"Quit\"\n  \"Do you want to quit the game?\"\n  [Button0] \"OK\"\n  [Button1] \"Nah\"\n", Phone.Screen());

			// Button1, the refusal, restores the overview state and input without quitting.
			Assert.True(Phone.Tap("Button1"));
			Assert.True(Player.RunUntil(() => Hideout(container).CurrentStateId == HideoutStateId.Overview && !Phone.Screen().Contains("UI_Popup_2ButtonText"), 5f));
			Assert.False(Player.QuitRequested);
			Assert.True(hideout.interactable);

			popups.ShowQuitPopup();
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("UI_Popup_2ButtonText"), 5f));
			// Button0 requests the quit at once.
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.QuitRequested);
		}

		[Fact]
		public void TheLoadingPopupShowsWhatLoadsUntilTheServerCallClosesIt()
		{
			DiContainer container = Game.BootToHideout();
			PopupSystemUtils popups = container.Resolve<PopupSystemUtils>();

			popups.ShowLoadingPopup("Loading_Purchase_Car");
			// The close callback is set only once the popup is showing, so the test waits for it
			// before calling it.
			Assert.True(Player.RunUntil(() => popups.CloseLoadingPopup != null, 5f));
			// The line under the title is matched as any non-empty text.
			Assert.Matches("== UI_Popup_Loading ==\n  \"Buying your car...\"\n  \"[^\"]+\"\n", Phone.Screen());

			popups.CloseLoadingPopup();
			Assert.True(Player.RunUntil(() => container.Resolve<IGameStateMachine<GameStateId>>().CurrentStateId == GameStateId.Menu, 5f));
			Assert.DoesNotContain("UI_Popup_Loading", Phone.Screen());
			// Closing also sets the callback back to null.
			Assert.Null(popups.CloseLoadingPopup);
		}

		[Fact]
		public void LoadingAnotherAccountShowsTheLoadingScreensHintUntilTheHideoutIsBack()
		{
			DiContainer container = Game.BootToHideout();

			// Publishing this state-change message moves the main machine into loading another
			// account.
			container.Resolve<IHappyMessengerHub>().Publish(new GotoGSMState<GameStateId>(this, GameStateId.LoadOtherAccount));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_LoadingScreen =="), 5f));

			string screen = Phone.Screen();
			Assert.Matches("== UI_LoadingScreen ==\n  \"Loading...\"\n  \"[^\"]+\"\n", screen);
			// The hint line shows text, not its raw key.
			Assert.DoesNotContain("Loading_Hint", screen);
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Hideout_Overview =="), 10f));
			Assert.DoesNotContain("UI_LoadingScreen", Phone.Screen());
			// Reloading sends a second account details request.
			Assert.Equal(2, Server.Sent("AccountDetailsRequest").Count);
		}
	}
}
