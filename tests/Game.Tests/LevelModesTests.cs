/*
 * Plays the level modes through typed scene commands and checks the printed screen, saved progress
 * and controller state. Modes points level loading at Levels/modes and sets the saved level and
 * the playable limit; each test calls it before any Play click reads them. Move and Win drive play
 * by swapping a match found by FindMove, preferring colour 0. DailyChallenge registers an Events
 * listener and starts a challenge sequence directly on the controllers. The tournament tests put
 * the server online and announce a tournament before the first Play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Core;
using Match3Engine;
using Match3Engine.FUE;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The level modes: tutorials in a level, a tutorial (FUE) level, a daily-challenge sequence, infinity mode and tournament points.
	/// The levels of Levels/modes: 1 and 2 are won by one cherry match, 3 has a bomb and a two-step tutorial.
	/// </summary>
	[Collection("engine")]
	public class LevelModesTests : GameTest
	{
		/// <summary>
		/// Records each LevelCompletedEventArgs raised while it is registered with GameController;
		/// every other event is ignored.
		/// </summary>
		class Events : IGameUnit
		{
			public readonly List<LevelCompletedEventArgs> levels = new List<LevelCompletedEventArgs>();
			public void OnGameEvent(GameEventArgs args) { if (args is LevelCompletedEventArgs l) levels.Add(l); }
			public void OnLevelChanged(string levelName) { }
		}

		static void Modes(int level, int playable)
		{
			AssetBundlesLoader.Instance.bundlesRoot = Path.Combine(AppContext.BaseDirectory, "Levels", "modes");
			StorageController.Instance.SavesData.Progress.Match3Level = level;
			ResourceManager.GetGameSettings().playableLevelsLimit = playable;
		}

		string Move()
		{
			// FindMove(0) returns a swap that lines up colour 0 if there is one, otherwise the
			// first match found of any colour, and throws when the board has none.
			var (x, y, x2, y2) = FindMove(0);
			return Run($"swap {x} {y} {x2} {y2}", "wait 4");
		}

		string Win()
		{
			string screen = "";
			// Up to six moves, stopping once the session logic is gone or finished; only the last
			// move's screen is kept, so a level won on its first move returns that move's screen
			// plus the 2-second wait, and a loop that never runs returns the wait's screen alone.
			for (int i = 0; i < 6 && SessionAssistant.logic != null && !SessionAssistant.logic.IsFinished; i++)
				screen = Move();
			return screen + Run("wait 2");
		}

		static Events DailyChallenge(int[] levels, int length)
		{
			var events = new Events();
			GameController.Instance.AddGameUnit(events);
			GameController.Instance.DailyChallenges.challenges.Add(new DailyChallenge { Id = "dc7", levels = levels });
			GameController.Instance.DailyChallenges.playingChallengeId = "dc7";
			// With levels {2, 1} and length 2 the first level shows as "1/2"; the length may
			// exceed the number of levels, as the three-long sequence below shows.
			LevelLoadController.Instance.SetLevelSequence(LevelSequenceMod.DailyChallangeMode, levels, length, "bg");
			LevelLoadController.Instance.StartMatch3Game();
			return events;
		}

		[Fact]
		public void ALevelTutorialGoesAStepAMoveAndPlacesTheRainbowThenTheLowMovesOneStartsAndIsSaved()
		{
			Modes(3, 3);
			StartLevel();
			Assert.IsType<FUEChargeEnergyAction>(FUEController.fueInProgress.action);

			// This swap is the one the first tutorial step expects; afterwards row 4 of the board
			// shows a rainbow, printed as "*".
			string screen = Run("swap 2 2 2 1", "wait 4");

			Assert.Contains(" 4 | 1  2  0  1  *", screen);
			Assert.IsType<FUEUseEnergyAction>(FUEController.fueInProgress.action);
			Move();
			Assert.Null(FUEController.fueInProgress);
			// The "Steps" tutorial is not scheduled yet after the first free move; it is saved as
			// scheduled only after the next move, and then starts at once.
			Assert.False(StorageController.Instance.SavesData.ContainsScheduledFUE("Steps"));
			Move();
			Assert.True(StorageController.Instance.SavesData.ContainsScheduledFUE("Steps"));
			Assert.NotNull(FUEController.fueInProgress);
			Assert.Contains("movesText: 5", Run("wait 1"));
			Move();
			Assert.Null(FUEController.fueInProgress);
		}

		[Fact]
		public void AFueLevelIsPlayedWithoutANumberAndItsWinCallsBackOnceWithoutAdvancing()
		{
			Modes(2, 2);
			int calls = 0;
			// The callback adds 1 for a win and 100 for a loss, so a total of 1 proves exactly one
			// callback, and it was a win.
			LevelLoadController.Instance.LoadFUELevel(1, won => calls += won ? 1 : 100);
			LevelLoadController.Instance.StartMatch3Game();
			Assert.Contains("coinsCountTextElement: 0 | starsCounterTextElement: 0 | movesText: 8", Run("wait 3"));

			Assert.Contains("[LevelComplete]", Win());

			Assert.Equal(1, calls);
			// The main screen still shows level 2, the level Modes saved, so the tutorial level
			// did not advance progress.
			Assert.Contains("levelMatch3TextElement: 2", Run("click Continue", "wait 1"));
			Assert.Equal(LevelSequenceMod.None, LevelLoadController.Instance.SequenceMode);
		}

		[Fact]
		public void ADailyChallengeGoesThroughItsLevelsCountedAndRestartsFromItsFirst()
		{
			Modes(1, 2);
			Events events = DailyChallenge(new[] { 2, 1 }, 2);
			Assert.Contains("[TasksForLevelAdvanced] levelText: 2 |", Run("wait 1"));
			Assert.Contains("levelText: 1/2", Run("click Play", "wait 3"));

			Assert.Contains("[TasksForLevelAdvanced] levelText: 1 |", Win());

			// The completion event carries the challenge id as its type key.
			Assert.Equal("dc7", events.levels[0].type.key);
			Assert.True(events.levels[0].isCompleted);
			// Normal progress stays at the level Modes set, so challenge levels do not advance it.
			Assert.Equal(1, GameController.Instance.GetMatch3Level());
			Assert.True(LevelLoadController.Instance.RestartLevelSequence());
			Assert.Contains("[TasksForLevelAdvanced] levelText: 2 |", Run("frames 1"));
			Assert.Contains("levelText: 1/2", Run("click Play", "wait 3"));
		}

		[Fact]
		public void ASequenceHoldingOnlyItsLastLevelsCountsFromItsEndAndLeavesAfterTheLast()
		{
			Modes(1, 2);
			DailyChallenge(new[] { 2 }, 3);
			// Level 4 is past the sequence length of 3, so loading it fails; the sequence still
			// starts on its own level, shown as "3/3".
			Assert.False(LevelLoadController.Instance.LoadLevelFromSequence(4));
			Assert.Contains("levelText: 3/3", Run("click Play", "wait 3"));

			// After the last level of the sequence the game returns to the main screen instead of
			// showing the level-complete window, and the sequence mode is cleared.
			Assert.Contains("[GameUI]", Win());

			Assert.False(GameController.Instance.isMatch3Mode);
			Assert.Equal(LevelSequenceMod.None, LevelLoadController.Instance.SequenceMode);
		}

		[Fact]
		public void PastThePlayableLevelsTheRestrictionShowsOnceThenRandomPassedLevelsArePlayed()
		{
			// Saved level 3 with a playable limit of 2 puts the player past every playable level.
			Modes(3, 2);
			Assert.Contains("[GameInfo] textElement: You have played every level", Run("click Play"));
			Assert.Contains("[TasksForLevelAdvanced] levelText: \u221E", Run("click PlaySpecialLevels"));
			Assert.Contains("levelText: \u221E | movesText: 8", Run("click Play", "wait 3"));

			Assert.Contains("[LevelComplete]", Win());

			Assert.True(StorageController.Instance.Progress.InfM3LevelCompleted);
			// The replay leaves saved level 3 unchanged; only InfM3LevelCompleted records it.
			Assert.Equal(3, GameController.Instance.GetMatch3Level());
			Run("click Continue", "wait 1");
			string screen = Run("click Play");
			// The second Play skips the restriction window and goes straight to an infinity level.
			Assert.DoesNotContain("[GameInfo]", screen);
			Assert.Contains("[TasksForLevelAdvanced] levelText: \u221E", screen);
		}

		[Fact]
		public void InATournamentTheStartPopupComesFirstOnceThenALevelsPointsArePostedAndFlyIn()
		{
			// The tournament's minimum level makes a tournament offerable at all.
			Modes(ResourceManager.GetTournamentSettings().minM3LevelForTournaments, 2);
			Assert.Contains("[TournamentStart1]", Run("server online", "server tournament Week 300", "click Play"));
			Assert.Contains("[GameInfo]", Run("click Close", "click Play"));
			Run("click PlaySpecialLevels", "click Play", "wait 3");

			Assert.Contains("[LevelComplete]", Win());

			int points = SessionAssistant.logic.TournamentPoints;
			Assert.True(points > 0);
			// The points posted to the weekly tournament's score equal the session's
			// TournamentPoints.
			Assert.Equal(points, GameController.Instance.M3Tournaments.GetTournamentByType(M3Tournaments.M3TournamentType.Week).Score);
			Assert.Contains("TPointsFlyText(Clone): +" + points, Run("click Continue"));
			Assert.DoesNotContain("[TournamentStart1]", Run("wait 2", "click Play"));
		}

		/// <summary>
		/// The piece level with a bomb at 3,2 (Pieces st003), started in a weekly tournament.
		/// </summary>
		void StartBombLevelInATournament()
		{
			// A limit of 30 keeps the level within the playable range; the bundles root is then
			// replaced with Pieces and DebugLevelName picks st003. The Play/Close/Play/Play chain
			// follows the window order of the tournament test above.
			Modes(ResourceManager.GetTournamentSettings().minM3LevelForTournaments, 30);
			AssetBundlesLoader.Instance.bundlesRoot = Path.Combine(AppContext.BaseDirectory, "Pieces");
			LevelLoadController.Instance.DebugLevelName = "st003";
			Run("server online", "server tournament Week 300", "click Play", "click Close", "click Play", "click Play", "wait 3");
		}

		[Fact]
		public void InATournamentABombBlastEarnsPoints()
		{
			StartBombLevelInATournament();

			// Two taps on the same cell set off the bomb at 3,2.
			Assert.Contains("tournamentPointsText: 20 |", Run("tap 3 2", "tap 3 2", "wait 3"));
		}

		[Fact]
		public void InATournamentABombWithAChargeLeftGetsNoChainBonusFromItself()
		{
			StartBombLevelInATournament();
			Bomb bomb = (Bomb)FieldAssistant.Instance.GetSlot(3, 2).GetChip();
			// A charge of 2 leaves the bomb a charge after one blast; the points stay at 20, so
			// the surviving bomb adds no chain bonus for itself.
			bomb.Charge = 2;

			Assert.Contains("tournamentPointsText: 20 |", Run("tap 3 2", "tap 3 2", "wait 3"));
			// A UnityEngine.Object converts to false once destroyed, so this checks that the bomb
			// is still alive.
			Assert.True(bomb);
		}
	}
}
