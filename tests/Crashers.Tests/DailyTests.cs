using System.Linq;
using System.Reflection;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The daily bonus (a popup over the hideout when the server says today's bonus can be claimed) and the daily quests
	// (a popup from the zone map: the day's quests, their progress, a finished one's reward collected; all three: a crate).
	public class DailyTests : System.IDisposable
	{
		// The hideout keeps the daily bonus across visits (the time of its next update, an unclaimed bonus shown again): each
		// game of these tests starts, and leaves, as a new one.
		public void Dispose()
		{
			// These are private static fields of HideoutOverviewState, so they outlive a game; a
			// renamed field makes GetField return null and the next line throw.
			foreach (string field in new[] { "TimeOfNextDailyBonusUpdate", "PreviousDailyBonusMessge", "ClaimSuccessSubscription" })
			{
				FieldInfo info = typeof(HideoutOverviewState).GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
				// The cast gives both branches of the conditional a common type; long fields go
				// back to 0, every other field to null.
				info.SetValue(null, info.FieldType == typeof(long) ? (object)0L : null);
			}
		}

		// A returning player past the hideout's tutorials, with the daily quests and these unlocks more and the server's
		// answers of the test, is in the hideout, which asks for the daily bonus on entering.
		DiContainer BootToHideout(string moreUnlocks = "", System.Action answers = null)
		{
			// Clearing before the boot as well covers a second boot within one test and state left
			// by any earlier game in the process.
			Dispose();
			// moreUnlocks is spliced straight into the JSON unlock array after this entry, so it
			// must start with a comma, as in ", \"CraftingTutorialDone\"".
			return Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"DailyChallengeButton\"" + moreUnlocks), answers);
		}

		DiContainer BootToZoneMap(string moreUnlocks = "", System.Action answers = null)
		{
			DiContainer container = BootToHideout(moreUnlocks, answers);
			Game.OpenZoneMap(container);
			return container;
		}

		/// <summary>
		/// Day 0 of tier 0, claimable, with the next update an hour away; tests pass it as the
		/// boot's set-up, so the answer is in place before the hideout asks.
		/// </summary>
		static void ClaimableBonus()
		{
			Server.SetAnswer("DailyBonusUpdate", "{\"scriptData\": {\"StreakLost\": false, \"Progress\": {\"Tier\": 0, \"Day\": 0, \"CanClaim\": true}, \"TimeToNext\": 3600}}");
		}

		[Fact]
		public void APlayerWhoseBonusCanBeClaimedSeesItOnTheHideoutClaimsItAndTheCurrencyRisesAsAnswered()
		{
			DiContainer container = BootToHideout("", ClaimableBonus);
			UserAccount account = container.Resolve<UserAccount>();

			// the days of the first tier from the balance data, today's claim
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[ClaimButton]"), 10f));
			Assert.Single(Server.Sent("DailyBonusUpdate"));
			Assert.Equal("== UI_DailyBonus ==\n  \"Daily bonus\"\n  \"Day 1\"\n  \"100\"\n  \"Cash\"\n  \"Day 2\"\n  \"1\"\n  \"Turbo\"\n"
				+ "  \"Day 3\"\n  \"200\"\n  \"Cash\"\n  \"Day 4\"\n  \"5\"\n  \"Gold\"\n  \"Day 5\"\n  \"300\"\n  \"Cash\"\n  [ClaimButton] \"Claim\"\n",
				Game.Canvas("UI_DailyBonus"));
			// Day0 is today's slot (Progress.Day 0), animated as active; the following day is
			// idle.
			Assert.True(GameObject.Find("Day0").GetComponent<Animator>().GetBool("Active"));
			Assert.True(GameObject.Find("Day1").GetComponent<Animator>().GetBool("Idle"));

			Assert.True(Phone.Tap("ClaimButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[CloseButton] \"Continue\""), 5f));
			Assert.Single(Server.Sent("DailyBonusClaim"));
			// 500 before the claim (the refused claim below leaves 500) plus Day 1's 100 cash
			// gives 600.
			Assert.Equal(600, account.Currency.SoftCurrency);
			Assert.Equal(20, account.Currency.HardCurrency);
			// The claimed day advances Day from 0 to 1 and turns CanClaim off, which also removes
			// the claim button.
			Assert.Equal(1, account.DailyBonusData.Day);
			Assert.False(account.DailyBonusData.CanClaim);
			Assert.True(GameObject.Find("Day0").GetComponent<Animator>().GetBool("Claimed"));
			Assert.DoesNotContain("[ClaimButton]", Phone.Screen());
			// The hideout's currency button updates later than the account, so it is waited for
			// rather than read at once.
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[CurrencyButton] \"600\""), 5f));

			Assert.True(Phone.Tap("CloseButton"));
			Assert.True(Player.RunUntil(() => !Phone.Screen().Contains("UI_DailyBonus") && Game.Interactable("UI_Hideout_Overview"), 5f));
			Assert.Equal(HideoutStateId.Overview, container.Resolve<IGameStateMachine<HideoutStateId>>().CurrentStateId);
		}

		[Fact]
		public void ABonusNotClaimableTodayShowsNoPopupAndAClaimTheServerRefusesClosesItWithTheAccountUnchanged()
		{
			BootToHideout();
			Player.Run(2f);
			Assert.Single(Server.Sent("DailyBonusUpdate"));
			Assert.DoesNotContain("UI_DailyBonus", Phone.Screen());

			DiContainer container = BootToHideout("", () =>
			{
				ClaimableBonus();
				Server.SetAnswer("DailyBonusClaim", "{\"error\": {\"locaId\": \"SERVER_ERROR_MESSAGE\"}}");
			});
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[ClaimButton]"), 10f));
			Assert.True(Phone.Tap("ClaimButton"));
			// A refused claim closes the popup rather than leaving it open with an error.
			Assert.True(Player.RunUntil(() => !Phone.Screen().Contains("UI_DailyBonus") && Game.Interactable("UI_Hideout_Overview"), 5f));
			Assert.Single(Server.Sent("DailyBonusClaim"));
			UserAccount account = container.Resolve<UserAccount>();
			Assert.Equal(500, account.Currency.SoftCurrency);
			// Only a successful claim clears CanClaim, so the bonus stays claimable for a later
			// visit.
			Assert.True(account.DailyBonusData.CanClaim);
		}

		[Fact]
		public void OnTheZoneMapTheDailyQuestsShowTheirProgressAndAFinishedOnesRewardIsCollected()
		{
			DiContainer container = BootToZoneMap();
			UserAccount account = container.Resolve<UserAccount>();

			Assert.True(Phone.Tap("QuestButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[CloseButton] \"Close\"") && Game.Interactable("UI_DailyChallenge"), 5f));
			string quests = Game.Canvas("UI_DailyChallenge");
			// A quest's collect button is listed after its reward, so CollectQuest1 belongs to
			// this finished 3/3 quest.
			Assert.Contains("  \"Winning streak\"\n  \"Win 3 races.\"\n  \"3/3\"\n  \"250\"\n", quests);
			Assert.Contains("  [CollectQuest1] \"Collect\"\n  \"Road rage\"\n  \"Hit 10 pedestrians.\"\n  \"4/10\"\n  \"300\"\n", quests);
			// CollectQuest2 follows the unfinished 4/10 quest and is disabled; Gladiator shows no
			// progress count.
			Assert.Contains("  [CollectQuest2] \"Collect\" (not interactable)\n  \"Gladiator\"\n  \"Race in the arena.\"\n  \"400\"\n", quests);
			// the new quest is marked as seen
			Assert.True(Player.RunUntil(() => Server.Sent("MarkDailyQuestsAsSeen").Count == 1 && !account.HasNewDailyChallenges, 5f));

			Assert.True(Phone.Tap("CollectQuest1"));
			// Collection is asynchronous: the popup takes touches again only once the answer is
			// applied.
			Assert.True(Player.RunUntil(() => account.DailyQuests[0].IsCollected && Game.Interactable("UI_DailyChallenge"), 5f));
			Assert.Equal("DQ_WinRaces", Server.Sent("CollectDailyQuest").Single().GetString("DailyQuestId"));
			// Other quests are still uncollected, so no crate request goes out.
			Assert.Empty(Server.Sent("CollectDailyQuestCrate"));
			// 500 plus the quest's 250 reward.
			Assert.Equal(750, account.Currency.SoftCurrency);
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[CurrencyButton] \"750\""), 5f));
			Assert.Contains("[CollectQuest1] \"Collect\" (not interactable)", Game.Canvas("UI_DailyChallenge"));
			// The crate lights one step per collected quest: one here; two and then three in the
			// last test.
			Assert.True(GameObject.Find("RewardCrate").GetComponent<Animator>().GetBool("Light_1"));

			Assert.True(Phone.Tap("CloseButton"));
			Assert.True(Player.RunUntil(() => !Phone.Screen().Contains("UI_DailyChallenge") && Game.Interactable("UI_ZoneMap"), 5f));
		}

		[Fact]
		public void ACollectionTheServerRefusesAddsNothingAndThePopupTakesTheTouchesAgain()
		{
			DiContainer container = BootToZoneMap("", () => Server.SetAnswer("CollectDailyQuest", "{\"error\": {\"locaId\": \"SERVER_ERROR_MESSAGE\"}}"));
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Phone.Tap("QuestButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[CloseButton] \"Close\"") && Game.Interactable("UI_DailyChallenge"), 5f));

			Assert.True(Phone.Tap("CollectQuest1"));
			// Read right after the tap, with no frame run: the popup stops taking touches as soon
			// as the request is sent.
			Assert.False(GameObject.Find("UI_DailyChallenge").GetComponent<CanvasGroup>().interactable);
			Assert.True(Player.RunUntil(() => Server.Sent("CollectDailyQuest").Count == 1 && Game.Interactable("UI_DailyChallenge"), 5f));
			Assert.Equal(500, account.Currency.SoftCurrency);
			Assert.False(account.DailyQuests[0].IsCollected);
			// The trailing newline checks that no "(not interactable)" marker follows, so the
			// button stays usable after a refusal.
			Assert.Contains("[CollectQuest1] \"Collect\"\n", Game.Canvas("UI_DailyChallenge"));
		}

		[Fact]
		public void TheLastQuestCollectedAlsoCollectsTheDaysCrate()
		{
			// The first two quests are already collected and the third is complete but
			// uncollected, so one collection finishes the day.
			DiContainer container = BootToZoneMap(", \"CraftingTutorialDone\"", () => Server.SetAnswer("GetDailyQuests", "{\"scriptData\": {\"HaveDailyQuestsChanged\": false, \"DailyQuests\": ["
				+ "{\"Id\": \"DQ_WinRaces\", \"IsCompleted\": true, \"IsCollected\": true, \"TitleId\": \"DQ_WinRaces_Title\", \"DescriptionId\": \"DQ_WinRaces_Desc\", \"ProgressStyle\": \"Increment\", \"Progress\": 3, \"ProgressTarget\": 3, \"RemainingDurationSeconds\": 600, \"Reward\": {\"Currency\": {\"SoftCurrency\": 250, \"HardCurrency\": 0}}},"
				+ "{\"Id\": \"DQ_Pedestrians\", \"IsCompleted\": true, \"IsCollected\": true, \"TitleId\": \"DQ_Pedestrians_Title\", \"DescriptionId\": \"DQ_Pedestrians_Desc\", \"ProgressStyle\": \"Increment\", \"Progress\": 10, \"ProgressTarget\": 10, \"RemainingDurationSeconds\": 600, \"Reward\": {\"Currency\": {\"SoftCurrency\": 300, \"HardCurrency\": 0}}},"
				+ "{\"Id\": \"DQ_Arena\", \"IsCompleted\": true, \"IsCollected\": false, \"TitleId\": \"DQ_Arena_Title\", \"DescriptionId\": \"DQ_Arena_Desc\", \"ProgressStyle\": \"Single\", \"Progress\": 1, \"ProgressTarget\": 1, \"RemainingDurationSeconds\": 600, \"Reward\": {\"Currency\": {\"SoftCurrency\": 400, \"HardCurrency\": 0}}}]}}"));
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Phone.Tap("QuestButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[CollectQuest3] \"Collect\"\n") && Game.Interactable("UI_DailyChallenge"), 5f));
			Assert.True(GameObject.Find("RewardCrate").GetComponent<Animator>().GetBool("Light_2"));

			// An answer can be replaced mid-game; this one grants the 400 of the last quest.
			Server.SetAnswer("CollectDailyQuest", "{\"scriptData\": {\"Reward\": {\"Currency\": {\"SoftCurrency\": 400, \"HardCurrency\": 0}, \"Materials\": {}, \"PUps\": {}}}}");
			Assert.True(Phone.Tap("CollectQuest3"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[OpenCrateButton]"), 10f));
			Assert.Equal("DQ_Arena", Server.Sent("CollectDailyQuest").Single().GetString("DailyQuestId"));
			// Collecting the last quest sends the crate request as well.
			Assert.Single(Server.Sent("CollectDailyQuestCrate"));
			// 500 plus the quest's 400 makes 900; the other 1000 cash and the 10 gold (20 to 30)
			// come with the crate, before it is even opened.
			Assert.Equal(1900, account.Currency.SoftCurrency);
			Assert.Equal(30, account.Currency.HardCurrency);
			Assert.True(Phone.Tap("OpenCrateButton"));
			// The crate shows its rewards one screen at a time, each dismissed with Button0.
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[Button0] \"Collect\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("\"Gold\"\n  \"10\"\n  [Button0] \"Collect\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => !Phone.Screen().Contains("UI_Popup_CrateRewards") && Game.Interactable("UI_DailyChallenge"), 5f));
			Assert.True(GameObject.Find("RewardCrate").GetComponent<Animator>().GetBool("Light_3"));
			// As with the bonus, the currency buttons catch up with the account after the popups
			// close.
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[CurrencyButton] \"1900\"") && Phone.Screen().Contains("[GoldButton] \"30\""), 5f));
		}
	}
}
