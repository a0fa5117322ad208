/*
 * Drives the game through text commands, such as clicks, swaps and waits, and checks the returned
 * screen text and the live singletons, from the main screen through a level's start, swaps, win,
 * loss and power-ups. Most tests start a level, make moves picked by FindMove, and then read
 * moves, coins, hearts and board rows from the screen. PlayUntilTheBoardCloses and
 * StartPowerupLevel set up the win, loss and power-up cases. The last test checks that clearing a
 * pool destroys its holder and everything cached in it.
 */
using System;
using System.IO;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The spine of the game: the main screen, a level started, played and ended.
	/// </summary>
	[Collection("engine")]
	public class PlayTests : GameTest
	{
		[Fact]
		public void TheGameOpensOnTheMainScreenWithLevelCoinsAndHearts()
		{
			string screen = Run("frames 1");

			Assert.Contains("[GameUI] heartsCountTextElement: 5", screen);
			Assert.Contains("levelMatch3TextElement: 1", screen);
			Assert.Contains("coinsCountTextElement: 0", screen);
		}

		[Fact]
		public void PlayOpensTheGoalsAndThenTheLevelWithItsMovesAndGoal()
		{
			Assert.Contains("[TasksForLevelAdvanced] levelText: 1 | TaskText: CollectCherry | Counter: 10", Run("click Play"));
			// Play is pressed once more and the run waits three times before the level's moves and
			// goal are read.
			string screen = Run("click Play", "wait 3");

			Assert.Contains(" 5 |", screen);
			Assert.Contains("levelText: 1 | movesText: 12", screen);
			Assert.True(GameController.Instance.isMatch3Mode);
		}

		[Fact]
		public void ASwapWithoutAMatchGoesBackAndCostsNothing()
		{
			StartLevel();
			int a = Chip(0, 0), b = Chip(1, 0);
			Assert.NotEqual(a, b);

			// The chips at 0,0 and 1,0 differ, but the swap makes no match, so both must return to
			// their slots and the move count must stay at 12.
			string screen = Run("swap 0 0 1 0", "wait 1");

			Assert.Equal(a, Chip(0, 0));
			Assert.Equal(b, Chip(1, 0));
			Assert.Contains("movesText: 12", screen);
		}

		[Fact]
		public void AMatchingSwapCostsAMoveCrushesAndRefills()
		{
			StartLevel();
			var (x, y, x2, y2) = FindMove();

			string screen = Run($"swap {x} {y} {x2} {y2}", "wait 3");

			Assert.Contains("movesText: 11", screen);
			// The loop expects a 6 by 6 board; a negative chip would mean a slot left empty after
			// the crush.
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
					Assert.True(Chip(i, j) >= 0, "every slot is refilled");
		}

		void PlayUntilTheBoardCloses(int colour)
		{
			// The loop keeps swapping while the slot at 0,0 still exists and stops once the board
			// is torn down; the cap of five stops a board that never closes from looping forever.
			for (int i = 0; i < 5 && FieldAssistant.Instance.GetSlot(0, 0); i++)
			{
				var (x, y, x2, y2) = FindMove(colour);
				Run($"swap {x} {y} {x2} {y2}", "wait 4");
			}
		}

		[Fact]
		public void AWonLevelGivesCoinsAndTheNextLevelWhichARestartKeeps()
		{
			StartLevel("win");
			PlayUntilTheBoardCloses(0);
			Assert.Contains("[LevelComplete] levelText: 1 | coinsText: +44", Run("wait 1"));

			string screen = Run("click Continue", "wait 1");

			Assert.Contains("coinsCountTextElement: 44", screen);
			Assert.Contains("levelMatch3TextElement: 2", screen);
			Assert.False(GameController.Instance.isMatch3Mode);
			// The level reached must survive a restart, so it has to be in the save and not only
			// in memory.
			Assert.Contains("levelMatch3TextElement: 2", Restart());
		}

		[Fact]
		public void OutOfMovesSellsMovesForCoinsOrEndsTheLevelForAHeart()
		{
			StartLevel("lose");
			PlayUntilTheBoardCloses(1);
			Assert.Contains("[OutOfMoves] _specialCounter: 40 | priceText: 900 | movesText: +5", Run("wait 1"));
			// The game opens with 0 coins, so adding 1000 and paying the 900 price leaves the 100
			// checked below.
			GameController.Instance.AddCoins(1000);

			string screen = Run("click BuyMoves", "wait 1");

			Assert.DoesNotContain("[OutOfMoves]", screen);
			Assert.Contains("movesText: 5", screen);
			Assert.Equal(100, GameController.Instance.GetCoins());
			PlayUntilTheBoardCloses(1);
			screen = Run("click GiveUp", "wait 1");
			// Giving up takes one of the 5 starting hearts.
			Assert.Contains("[GameUI] heartsCountTextElement: 4", screen);
			Assert.False(GameController.Instance.isMatch3Mode);
		}

		string StartPowerupLevel(int level)
		{
			Assets.Scripts.Core.StorageController.Instance.SavesData.Progress.Match3Level = level;
			// The limit is raised to 5 so that power-up levels up to 5 can be started.
			ResourceManager.GetGameSettings().playableLevelsLimit = 5;
			return StartLevel("powerups");
		}

		[Fact]
		public void FourInALineMakeABombThatExplodesWhenSwapped()
		{
			StartPowerupLevel(1);
			// The first swap leaves bomb B0 in the row, and the second swap on the same cells sets
			// it off; two paid swaps leave the 8 moves checked below.
			Assert.Contains(" 2 | 2  3  B0 2  3", Run("swap 2 2 2 1", "wait 3"));

			string screen = Run("swap 2 2 2 1", "wait 3");

			Assert.DoesNotContain("B0", screen);
			Assert.Contains("movesText: 8", screen);
		}

		[Fact]
		public void FiveInALineMakeABiggerBomb()
		{
			StartPowerupLevel(2);

			Assert.Contains(" 2 | 2  3  B1 2  3", Run("swap 2 2 2 1", "wait 3"));
		}

		[Fact]
		public void ARainbowSwappedWithABerryCrushesEveryBerryOfItsColour()
		{
			Assert.Contains(" 2 | 0  1  *  0  3", StartPowerupLevel(4));
			int cherries = 0;
			for (int x = 0; x < 5; x++)
				for (int y = 0; y < 5; y++)
					if (Chip(x, y) == 0) cherries++;

			string screen = Run("swap 2 2 3 2", "wait 5");

			Assert.DoesNotContain("*", screen);
			// Each cherry on the board counts toward the goal, so 7 cherries would leave the
			// counter at 30 - 7 = 23.
			Assert.Contains("_specialCounter: " + (30 - cherries), screen);
		}

		[Fact]
		public void TwoBombsSwappedTogetherMix()
		{
			Assert.Contains(" 2 | 0  B1 B2 0  3", StartPowerupLevel(3));

			string screen = Run("swap 1 2 2 2", "wait 4");

			Assert.DoesNotContain("B1", screen);
			Assert.DoesNotContain("B2", screen);
			Assert.Contains("movesText: 9", screen);
		}

		[Fact]
		public void ThreeRainbowsInARowThatNoMatchClearsDoNotStopTheMatchesAfterThem()
		{
			StartLevel("engine");
			Run("wait 1", "swap 1 2 0 2", "wait 5");
			var (x, y, x2, y2) = FindMove();

			Run($"swap {x} {y} {x2} {y2}", "wait 4");

			Assert.False(SessionAssistant.Instance.AnySolutionsExist());
		}

		[Fact]
		public void ABoardWithNoMoveIsShuffledAndAnIdleBoardShowsAHint()
		{
			string screen = StartPowerupLevel(5);

			// A board with no possible move is shuffled, so this row must not appear as it was
			// laid out; the hint marker "!" only shows after six idle waits.
			Assert.DoesNotContain(" 3 | 1  0  0  2", screen);
			var (x, y, x2, y2) = FindMove();
			Assert.DoesNotContain("!", screen);
			Assert.Contains("!", Run("wait 6"));
		}

		[Fact]
		public void AClearedPoolTakesItsHolderAndItsObjectsAway()
		{
			Transform parent = new GameObject("Pools").transform;
			var pool = new UnityPool<EffectBase>(() => new GameObject("Effect").AddComponent<EffectBase>(), parent, "Effects");
			pool.Cache(2);

			pool.Clear();
			// Unity destroys objects at the end of a frame, so one frame must pass before the
			// holder's children are gone.
			Run("frames 1");

			Assert.Equal(0, parent.childCount);
		}
	}
}
