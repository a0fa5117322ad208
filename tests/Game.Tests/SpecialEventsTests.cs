/*
 * Tests special events on a server schedule read at the fixed time Now: win3
 * (RewardForNLevelsPart), line2 (LineEventPart), reminders (RemindersIconPart) and a cut-scene
 * part. Restart rebuilds the game on the same save, with the server online and holding the given
 * schedule. Load puts an event into the state a loaded save would give it, and Won raises
 * level-completed events. Together these show events starting from their intro or from saved
 * flags, counting won levels, granting rewards once, queuing intro windows, and expiring once
 * their window is past.
 */
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using Example;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Special events (the settings' win3, line2 and reminders) on the game server's schedule, at a server time of
	/// 2023-11-14, so that no test reads the wall clock.
	/// </summary>
	[Collection("engine")]
	public class SpecialEventsTests : GameTest
	{
		/// <summary>
		/// A fixed server time; the Running window contains it, so events using that window are
		/// live in every run.
		/// </summary>
		const int Now = 1700000000;
		const string Running = "\"start\":\"2023-01-01 00:00\",\"end\":\"2024-01-01 00:00\"";

		/// <summary>
		/// Only win3's window can be replaced, so a test can end that one event and leave line2 and
		/// reminders running.
		/// </summary>
		static string Schedule(string win3 = Running)
		{
			return "[{\"id\":\"win3\"," + win3 + "},{\"id\":\"line2\"," + Running + "},{\"id\":\"reminders\"," + Running + "}]";
		}

		/// <summary>
		/// The game started (again) on the same save, with the server online holding the schedule; the screen before
		/// the location has loaded, or a second later when wait.
		/// </summary>
		string Restart(string schedule, bool wait = true)
		{
			// The save folder path is read before the reset, so that the rebuilt game reuses the
			// same save.
			string data = Application.persistentDataPath;
			Host.Reset();
			Wiring.Reset();
			Host.Configure(data, 1);
			GameServer.Instance.SetServerTime(Now);
			GameServer.Instance.SetOnline(true);
			// The server time, online state and schedule are all set before BuildGame, so the new
			// game sees them from its first frame.
			GameServer.Instance.SpecialEvents.Schedule = schedule;
			new Scene(_screen).BuildGame();
			// "frames 0" returns the screen without advancing, which lets a test look at the state
			// before the location has loaded.
			return Run(wait ? "wait 1" : "frames 0");
		}

		static T Part<T>() where T : EventPart
		{
			return GameController.Instance.SpecialEvents.GetParts<T>().First();
		}

		/// <summary>
		/// The event's state as a loaded save gives it.
		/// </summary>
		static void Load(EventPart part, PartsFlags flags, int levels = 0)
		{
			// The save item must carry the event's own Id for ApplyData to stand in for a loaded
			// save.
			part.EventItem.ApplyData(new SpecialEventSaveItem { Id = part.EventItem.id, partsFlags = flags, levelsCompleted = levels });
		}

		static void Won(LevelSequenceMod mode, bool completed = true)
		{
			GameController.Instance.RaiseEvent(new LevelCompletedEventArgs { eventType = GameEventType.LevelCompleted, type = new Match3LevelType { sequenceMode = mode }, isCompleted = completed });
		}

		/// <summary>
		/// A won tutorial level that leaves the player at the given level (reminders count any level).
		/// </summary>
		static void Won(int match3Level)
		{
			// The level is set before the event is raised, so the reminders read the new level
			// when they react to it.
			StorageController.Instance.Progress.Match3Level = match3Level;
			Won(LevelSequenceMod.FUEMode);
		}

		const PartsFlags Started = PartsFlags.ServerSettingsHasBeenLoadedOnce | PartsFlags.Started;

		[Fact]
		public void ASavedEventComesBackAndTheServerDatesComeOnceTheLocationHasLoaded()
		{
			Restart(Schedule());
			Load(Part<RewardForNLevelsPart>(), Started, 2);
			StorageController.Instance.SaveAll();

			Restart(Schedule(), false);
			EventItem win3 = Part<RewardForNLevelsPart>().EventItem;
			// Before the location loads, the saved progress of 2 is already back, but the start
			// date is still 0 until the server dates arrive.
			Assert.Equal(0, win3.StartDate);
			Assert.Equal(2, Part<RewardForNLevelsPart>().Progress);
			string screen = Run("wait 1");

			Assert.Equal(DateTimeUtils.ParceDateString("2023-01-01 00:00"), win3.StartDate);
			Assert.Contains("win3: 2/3", screen);
		}

		[Fact]
		public void AnEventWhoseTimeIsOverLeavesTheScreenAndTheSave()
		{
			Restart(Schedule());
			StorageController.Instance.SaveAll();

			// This window ended before Now, so win3 expires, leaves the screen, and is dropped
			// from the saved list on the next SaveAll.
			string screen = Restart(Schedule("\"start\":\"2023-01-01 00:00\",\"end\":\"2023-06-01 00:00\""));
			StorageController.Instance.SaveAll();

			Assert.DoesNotContain("win3:", screen);
			Assert.True(Part<RewardForNLevelsPart>().EventItem.Expired);
			Assert.Equal(new[] { "line2", "reminders" }, StorageController.Instance.SavesData.SpecialEvents.list.Select(x => x.Id));
		}

		[Fact]
		public void AWonLevelReachesTheCountAndTheWindowGrantsTheRewardOnce()
		{
			Restart(Schedule());
			Load(Part<RewardForNLevelsPart>(), Started, 2);
			StartLevel("win");
			// The loop keeps swapping until the slot at 0,0 is gone, at most five times, so that
			// the won level pushes win3 from 2 to 3.
			for (int i = 0; i < 5 && FieldAssistant.Instance.GetSlot(0, 0); i++)
			{
				var (x, y, x2, y2) = FindMove(0);
				Run($"swap {x} {y} {x2} {y2}", "wait 4");
			}
			Run("wait 1");
			int coins = GameController.Instance.GetCoins();

			Assert.Contains("[SpecialEventWindow] _title: win3 | _progress: 3/3 | _reward: coins_150, booster_broom_1", Run("click Continue", "wait 1"));
			// Take grants the coins and the broom and resets the count to 0/3; the later
			// TakeReward returns null, so the reward is given only once.
			Assert.Contains("win3: 0/3", Run("click Take"));
			Assert.Equal(coins + 150, GameController.Instance.GetCoins());
			Assert.Equal(1, GameController.Instance.GetBoosterCount(BoosterType.Broom));
			Assert.Null(Part<RewardForNLevelsPart>().TakeReward());
		}

		[Fact]
		public void OnlyCompletedLevelsOfTheFilterCountAndOnlyOnceTheEventHasStarted()
		{
			Restart(Schedule());
			var part = Part<RewardForNLevelsPart>();
			// The event has not started yet, so this win is not counted.
			Won(LevelSequenceMod.None);
			Assert.Equal(0, part.Progress);

			Load(part, Started);
			// After the event starts, an FUEMode win and a level that was not completed both leave
			// the count at 0; only the InfinityMode win counts.
			Won(LevelSequenceMod.FUEMode);
			Won(LevelSequenceMod.None, false);
			Assert.Equal(0, part.Progress);
			Won(LevelSequenceMod.InfinityMode);
			Assert.Equal(1, part.Progress);
		}

		[Fact]
		public void TheIntroStartsTheEventWhoseIconAndWindowThenLeadToALevel()
		{
			Restart(Schedule());
			StorageController.Instance.SaveAll();

			// On the second start on this save, the win3 intro opens and starts the event; the
			// line2 window then opens through the GameUI key.
			string screen = Restart(Schedule());
			Assert.Contains("[SpecialEventWindow] _title: win3 | _progress: 0/3", screen);
			Assert.True(Part<RewardForNLevelsPart>().EventItem.IsStarted());
			Run("click Close", "click Close");
			GameController.Instance.SpecialEvents.TryShowSpecialEventWindow(new UISpecialEventParams { invokerKey = "GameUI" });
			Assert.Contains("[SpecialEventWindow] _title: line2 | _progress: 0/2", Run("frames 0"));

			// The window's Play button closes it and leads into the level's goals popup.
			screen = Run("click Close", "click win3/Open", "click SpecialEventWindow/Play");
			Assert.Contains("[TasksForLevelAdvanced] levelText: 1", screen);
			Assert.DoesNotContain("[SpecialEventWindow]", screen);
		}

		[Fact]
		public void AnIntroWaitingBehindAnotherIsQueuedOnceWhateverTriggersIt()
		{
			Restart(Schedule());
			// Both wins can trigger the intros, yet each intro window opens only once, win3 first
			// and then line2.
			Won(LevelSequenceMod.None);
			Won(LevelSequenceMod.None);

			Assert.Contains("_title: win3", Run("frames 1"));
			Assert.Contains("_title: line2", Run("click Close"));
			Assert.DoesNotContain("[SpecialEventWindow]", Run("click Close"));
		}

		[Fact]
		public void TheIconsIntroWaitingBehindAMailIsQueuedOnce()
		{
			Restart(Schedule());
			Load(Part<LineEventPart>(), Started);
			var mails = new MailSystem();
			// The mail popup is queued ahead of the intros, so win3 shows only after the claim,
			// and only once.
			mails.AddMailAndOpenInQueue(mails.GetMailById("welcome"), null);
			Won(LevelSequenceMod.None);
			Won(LevelSequenceMod.None);

			Assert.Contains("_title: win3", Run("click _claimButton"));
			Assert.DoesNotContain("[SpecialEventWindow]", Run("click Close"));
		}

		[Fact]
		public void TheWindowOpensOnlyForAListedKeyOfAStartedEvent()
		{
			Restart(Schedule());
			var events = GameController.Instance.SpecialEvents;

			// A window opens only for a started event and a key it lists: not started gives null,
			// and the Journal key gives null even after the event starts.
			Assert.Null(events.TryShowSpecialEventWindow(new UISpecialEventParams { invokerKey = "GameUI" }));
			Load(Part<LineEventPart>(), Started);
			Assert.Null(events.TryShowSpecialEventWindow(new UISpecialEventParams { invokerKey = "Journal" }));
			Assert.Same(Part<LineEventPart>().EventItem, events.TryShowSpecialEventWindow(new UISpecialEventParams { invokerKey = "GameUI" }).EventItem);
		}

		[Fact]
		public void ALineRewardWaitsAtItsExactMilestoneAndTheLineEndsOnceAllIsTaken()
		{
			Restart(Schedule());
			var line = Part<LineEventPart>();
			int coins = GameController.Instance.GetCoins();

			// Progress 1 reaches the first milestone (index 0), which pays 50; once taken, nothing
			// is pending.
			line.SetupProgres(1);
			Assert.Equal(0, line.GetPendingReward().index);
			line.TakePendingReward();
			Assert.Equal(coins + 50, GameController.Instance.GetCoins());
			Assert.Null(line.GetPendingReward());

			line.SetupProgres(2);
			Assert.True(line.EventItem.IsAvailable());
			// The second milestone brings the total to 250, so it pays 200; after everything is
			// taken, the line is no longer available.
			line.TakePendingReward();
			Assert.Equal(coins + 250, GameController.Instance.GetCoins());
			Assert.False(line.EventItem.IsAvailable());
		}

		[Fact]
		public void RemindersComeAfterTheirLevelsAndOpenTheirWindowsOnClick()
		{
			Restart(Schedule());
			Load(Part<RewardForNLevelsPart>(), Started);
			Load(Part<LineEventPart>(), Started);

			// The reminders follow the level: 2 shows sign-in, 3 rate-us, 4 follow-us, and once a
			// user id is set, 5 asks for pushes; after Yes, level 6 has no reminder left.
			Won(2);
			Assert.Contains("[FacebookSignIn] <Close>", Run("click reminders/Open"));
			Won(3);
			Assert.Contains("[RateUs] <Close> | <Rate>", Run("click Close", "click reminders/Open"));
			Run("click Rate");
			Assert.True(StorageController.Instance.Progress.EverClickRateUs);
			Won(4);
			Assert.Contains("[FollowUs] <Close>", Run("click reminders/Open"));
			Run("click Close");

			SocialController.Instance.FriendsPlatform.userId = "fb1";
			Won(5);
			Assert.IsType<NotifyMeReminder>(Part<RemindersIconPart>().GetCurrentReminder());
			Assert.Contains("[AskForPushes] <Close> | <Yes>", Run("click reminders/Open"));
			Run("click Yes");
			Won(6);
			Assert.Null(Part<RemindersIconPart>().GetCurrentReminder());
		}

		[Fact]
		public void AReminderWaitsItsGapAndStopsAtItsAttempts()
		{
			Restart(Schedule());
			var icon = Part<RemindersIconPart>();
			var shown = new System.Collections.Generic.List<int>();
			// Each level is checked and then clicked away; the sign-in reminder shows at levels 2
			// and 5 and not again through level 9, once its attempt count reaches 2.
			for (int level = 1; level <= 9; level++)
			{
				StorageController.Instance.Progress.Match3Level = level;
				icon.CheckReminders();
				if (icon.GetCurrentReminder() is FacebookSignInReminder)
					shown.Add(level);
				icon.OnIconClick();
			}

			Assert.Equal(new[] { 2, 5 }, shown);
			Assert.Equal(2, StorageController.Instance.Progress.FacebookReminderAttemtsCount);
		}

		[Fact]
		public void ACutScenePartStartsItsQuest()
		{
			var quests = new GameObject("Quests").AddComponent<QuestSystem>();
			var quest = new Quest { Name = "line2_party" };
			quests.Quests.Add(quest);

			// The part starts the quest named line2_party in the QuestSystem.
			Part<StartCutScenePart>().PlayCutScene();

			Assert.True(quest.Started);
		}

		[Fact]
		public void TheOlderControllerStartsAndUpdatesTheListedEventsAndEndsThoseOver()
		{
			Restart(Schedule("\"start\":\"2023-01-01 00:00\",\"end\":\"2023-06-01 00:00\""), false);
			// The server is offline while the location loads, so the reminders event does not
			// start.
			GameServer.Instance.SetOnline(false);
			Run("wait 1");
			EventItem reminders = Part<RemindersIconPart>().EventItem;
			Assert.False(reminders.IsStarted());
			GameServer.Instance.SetOnline(true);
			new GameObject("Server").AddComponent<Assets.Scripts.Server.Server>();
			int updates = 0;
			reminders.OnUpdateEvent += () => updates++;

			// Once the server is back online, UpdateEvents starts the listed reminders event,
			// fires its update event once, and marks the ended win3 as expired.
			var controller = new EventController();
			controller.UpdateEvents();

			Assert.Same(reminders, controller.GetByKey("reminders"));
			Assert.True(reminders.IsStarted());
			Assert.Equal(1, updates);
			Assert.True(controller.GetByKey("win3").Expired);
		}
	}
}
