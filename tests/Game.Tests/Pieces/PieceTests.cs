/*
 * Plays the board pieces on levels from the Pieces folder through the host's scene. Level points
 * the loader at Pieces, picks the level by DebugLevelName and starts it; tests then swap or
 * double-tap cells by their x,y coordinates and check pieces with At, SlotAt and OnBoard, the
 * printed [layers] line and the number of goal counters on screen. A destroyed Unity object
 * converts to false, so Assert.False on a kept chip checks that it was destroyed, and Assert.Same
 * checks that a chip object moved rather than being replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Match3Engine;
using Match3Engine.Abilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The board pieces on levels made for them (Pieces/match3_levels), played through the host's scene.
	/// </summary>
	[Collection("engine")]
	public class PieceTests : GameTest
	{
		/// <summary>
		/// The first Play opens the goals window and the second starts the level; the screen after
		/// a 3-second wait is returned.
		/// </summary>
		string Level(string name)
		{
			AssetBundlesLoader.Instance.bundlesRoot = Path.Combine(AppContext.BaseDirectory, "Pieces");
			LevelLoadController.Instance.DebugLevelName = name;
			Run("click Play");
			return Run("click Play", "wait 3");
		}

		static Chip At(int x, int y) => FieldAssistant.Instance.GetSlot(x, y).GetChip();
		static Slot SlotAt(int x, int y) => FieldAssistant.Instance.GetSlot(x, y);
		/// <summary>
		/// Counts chips of T or any type derived from T, so a count of Bomb would include its
		/// subclasses; Bombs below filters the exact type.
		/// </summary>
		static int OnBoard<T>() where T : Chip => FieldAssistant.Instance.allSlots.Count(s => s.GetChip() is T);
		/// <summary>
		/// n counters split the screen into n+1 parts: three "_specialCounter:" entries give four
		/// parts and a count of 3.
		/// </summary>
		static int Goals(string screen) => screen.Split("_specialCounter:").Length - 1;

		[Fact]
		public void NutStarBerryAndJuiceOnTheCollectorAreCountedAndWinTheLevel()
		{
			string screen = Level("st001");
			Assert.Equal(3, Goals(screen));
			Assert.IsType<Nut>(At(1, 4));
			Assert.IsType<BerryWithStar>(At(4, 1));
			Assert.IsType<Juice>(At(5, 2));
			// The star berry at 0,0 carries id 10.
			Assert.Equal(10, Assert.IsType<BerryWithStar>(At(0, 0)).id);

			screen = Run("swap 2 3 2 2", "wait 2");
			Assert.Equal(0, OnBoard<Nut>());
			Assert.Equal(2, Goals(screen));

			screen = Run("swap 5 1 5 0", "wait 2");
			// After the second swap one star berry or juice is left; the level is won during the
			// long wait that follows.
			Assert.Equal(1, OnBoard<BerryWithStar>() + OnBoard<Juice>());
			Assert.Contains("[LevelComplete]", Run("wait 20"));
		}

		[Fact]
		public void ColorBlockBottleCapAndUmbrellaGiveWayToMatchesNextToThem()
		{
			Level("st002");
			Assert.IsType<ColorBlock>(At(0, 3));
			Assert.IsType<Bottle>(At(1, 3));

			string screen = Run("swap 2 2 2 1", "wait 2");
			Assert.Equal(0, OnBoard<ColorBlock>() + OnBoard<Bottle>());
			Assert.Equal(1, Goals(screen));

			screen = Run("swap 5 2 5 1", "wait 2");
			Assert.Contains("movesText: 21", screen);
			Assert.Equal(0, OnBoard<Cap>() + OnBoard<Umbrella>());
			Assert.Contains("[LevelComplete]", Run("wait 20"));
		}

		[Fact]
		public void ABombOpensTheGardenBoxIntoAShovelAndDigsUpTheGround()
		{
			string screen = Level("st003");
			Assert.Equal(3, Goals(screen));

			screen = Run("tap 3 2", "tap 3 2", "wait 3");
			Assert.Equal(0, OnBoard<GardenBox>() + OnBoard<Ground>());
			Assert.Equal(1, OnBoard<Shovel>());
			Assert.Contains("movesText: 19", screen);
			Assert.Equal(2, Goals(screen));
		}

		[Fact]
		public void AFruitboxHitThreeTimesThrowsItsFruitAndStays()
		{
			Level("st004");
			// Counts live berries of id 3 that sit in a slot; destroyed berries convert to false
			// and are skipped.
			int Threes() => FieldAssistant.Instance.allBerries.Count(b => b && b.id == 3 && b.parentSlot);
			Assert.Equal(0, Threes());

			Run("swap 0 3 1 3", "wait 2", "swap 4 3 3 3", "wait 2", "tap 2 3", "tap 2 3", "wait 3");

			Assert.IsType<Fruitbox>(At(2, 2));
			// The number of thrown fruits is not fixed, so any count from 1 to 5 passes, while the
			// box itself stays at 2,2.
			Assert.InRange(Threes(), 1, 5);
		}

		[Fact]
		public void AFruitboxOfNutsThrowsItsNutsAndStays()
		{
			Level("st016");

			Run("swap 0 3 1 3", "wait 2", "swap 4 3 3 3", "wait 2");

			Assert.IsType<Fruitbox>(At(2, 2));
			Assert.InRange(OnBoard<Nut>(), 1, 5);
		}

		[Fact]
		public void APhotoStarBerryIsNotAddedAtTheStartWhenTheFieldHoldsItsMaximum()
		{
			Level("st015");
			Assert.Equal(1, OnBoard<BerryWithStar>());
		}

		[Fact]
		public void ARandomStarLevelThatIsResetGeneratesChipsWithoutAFault()
		{
			Level("st019");
			// The star logic is reset before a move, and the log is captured so that any exception
			// during the refill fails the test.
			SessionAssistant.logic.GetMiniLogic<BerryWithStarMiniLogic>().ResetAll();
			var (x, y, x2, y2) = FindMove();
			var log = new List<string>();
			Debug.OnLog += log.Add;
			try
			{
				Run($"swap {x} {y} {x2} {y2}", "wait 3");
			}
			finally
			{
				Debug.OnLog -= log.Add;
			}
			Assert.DoesNotContain(log, l => l.Contains("Exception"));
		}

		[Fact]
		public void ARandomStarLevelGivenUpSpawnsNoStarBerriesInTheNextLevel()
		{
			Level("st019");
			var (x, y, x2, y2) = FindMove();
			// The star level is given up mid-play; the next level, st007, must spawn no star
			// berries after its own swap.
			Run($"swap {x} {y} {x2} {y2}", "wait 5", "click GiveUp", "wait 1");

			Level("st007");
			Run("swap 2 1 3 1", "wait 3");

			Assert.Equal(0, OnBoard<BerryWithStar>());
		}

		[Fact]
		public void RainbowBombsAndRocketClearWhatTheyReach()
		{
			Level("st005");
			int Threes() => FieldAssistant.Instance.allBerries.Count(b => b && b.id == 3 && b.parentSlot);
			Assert.Equal(3, Threes());
			Run("swap 3 3 3 2", "wait 4");
			Assert.Equal(0, Threes());

			// Tap yields the two tap commands at the chip's cell, which Run takes as its command
			// list.
			Run(Tap(FieldAssistant.Instance.GetChips<BombRocket>().First()));
			// Thirty frames in, the rockets are in flight; five seconds later they are all gone.
			Run("frames 30");
			Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Rocket>());
			Run("wait 5");
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<Rocket>());

			// Both chips are kept before the blast; if either is destroyed, the line bomb cleared
			// its column or its row.
			Chip lineEnd = At(1, 0), rowEnd = At(6, 5);
			Run(Tap(Bombs().First(b => b.Radius == 0)));
			Run("wait 5");
			Assert.True(!lineEnd || !rowEnd, "the line bomb clears its column or its row");

			Bomb big = Bombs().First(b => b.Radius == 4), near = Bombs().First(b => b.Radius == 2);
			// A squared distance above 12 means more than about 3.46 cells, beyond a radius 3
			// bomb; two bombs four cells apart in a line give 16.
			Assert.True(Mathf.Pow(big.X - near.X, 2) + Mathf.Pow(big.Y - near.Y, 2) > 12, "out of reach of a radius 3 bomb");
			Run(Tap(big));
			Run("wait 5");
			Assert.False(near, "a radius 4 bomb sets off the bomb four cells away");
		}

		/// <summary>
		/// Only exact Bomb chips, ordered by row, so First picks the lowest one matching.
		/// </summary>
		static IEnumerable<Bomb> Bombs() => FieldAssistant.Instance.GetChips<Bomb>().Where(b => b.GetType() == typeof(Bomb)).OrderBy(b => b.Y);
		static string[] Tap(Chip c) => new[] { $"tap {c.X} {c.Y}", $"tap {c.X} {c.Y}" };

		[Fact]
		public void TwoSwappedBombsMixIntoABlastAlongTheirRow()
		{
			Level("st006");
			Chip nut = At(0, 4);

			Run("swap 4 4 5 4", "wait 4");

			Assert.False(nut, "the mixed blast reaches the end of the row");
			// After the mix no plain bomb with a radius below 2 is left on the board.
			Assert.Equal(0, FieldAssistant.Instance.GetChips<Bomb>().Count(b => b.GetType() == typeof(Bomb) && b.Radius < 2));
		}

		[Fact]
		public void AbilitiesBreakUnderABlastAndHoneySpreadsWhileTheSnailHidesThenIsCollected()
		{
			string screen = Level("st008");
			// The [layers] line lists each cell's x,y with the layer type on it.
			Assert.Contains("[layers] 1,4 Ice | 2,4 LockAbility | 3,4 Soil | 4,4 Block | 2,3 Stone | 4,3 Yogurt | 1,2 Snail | 3,2 Water", screen);

			screen = Run("tap 3 3", "tap 3 3");
			// Right after the blast, before the wait, the honey has already spread to two yogurt
			// items.
			Assert.Equal(2, FieldAssistant.Instance.GetItems<Yogurt>().Count(y => y));
			screen = Run("wait 3");
			Assert.Contains("[layers] 1,2 Snail | 3,2 Water", screen);
			Assert.False(At(1, 2).GetAbility<Snail>().CanTapSnail(), "the blast makes the snail hide");
			Assert.Equal(1, Goals(screen));

			screen = Run("tap 0 2", "tap 0 2", "wait 3");
			Assert.Contains("[layers] 3,2 Water", screen);
			Assert.Contains("[LevelComplete]", Run("wait 20"));
		}

		[Fact]
		public void ASnailWithNoSpeedInItsCellWalksAndTheNextSwapIsPlayed()
		{
			Level("st018");
			// The snail has walked away from 4,3 after the first swap.
			Assert.DoesNotContain("4,3 Snail", Run("swap 2 1 2 0", "wait 5"));

			var (x, y, x2, y2) = FindMove();
			// A moves count of 18 shows the second swap was played.
			Assert.Contains("movesText: 18", Run($"swap {x} {y} {x2} {y2}", "wait 3"));
		}

		[Fact]
		public void AChipAboveWholeWaterPassesToTheSlotBelowItBeforeASideChipSlidesIn()
		{
			Level("st017");
			Chip above = At(2, 3);

			Run("swap 2 1 2 0", "frames 30");

			// The same chip object is now at 2,1, so it fell through the water before a side chip
			// could slide in.
			Assert.Same(above, At(2, 1));
		}

		[Fact]
		public void IceAndRopeBreakInAMatchAndKeepTheirChipAndARockNextToItCracks()
		{
			Level("st014");
			Chip iced = At(0, 3), roped = At(1, 3);

			string screen = Run("swap 2 3 2 2", "wait 3");

			Assert.Contains("[layers] 4,3 Block | 3,2 Water", screen);
			Assert.Same(iced, At(0, 3));
			Assert.Same(roped, At(1, 3));
			// The slot at 3,2 is left without a chip after the match.
			Assert.Null(SlotAt(3, 2).GetChip());
		}

		[Fact]
		public void GrassIsCollectedAndAWallStopsASwap()
		{
			string screen = Level("st009");
			Assert.Contains("4,4 WallBottom | 4,3 WallTop", screen);
			Chip above = At(4, 4);
			Run("swap 4 4 4 3", "wait 1");
			// The swap across the wall is refused, so the chip stays at 4,4.
			Assert.Same(above, At(4, 4));

			screen = Run("swap 2 2 2 1", "wait 3");
			Assert.Contains("2,2 Grass", screen);
			Assert.DoesNotContain("0,2 Grass", screen);
			Assert.Contains("[LevelComplete]", Run("wait 20"));
		}

		[Fact]
		public void AWallFlagOnACellThatIsNoSlotLeavesTheFieldWhole()
		{
			Assert.Contains("movesText: 20", Level("st020"));
			// The cell at 1,0 still holds a chip, so the wall flag removed nothing from the field.
			Assert.NotNull(At(1, 0));
		}

		[Fact]
		public void APortalPassesChipsOnAndATransporterRingCarriesItsChipsAndAnEmptyOne()
		{
			Level("st010");
			Assert.IsType<Empty>(At(2, 2));
			Chip entering = At(0, 3), carried = At(3, 1);

			Run("swap 2 0 2 1", "frames 15");
			// Within 15 frames the ring has carried the chip from 3,1 to 3,2 and moved the Empty
			// chip to 2,1.
			Assert.Same(carried, At(3, 2));
			Assert.IsType<Empty>(At(2, 1));

			Run("wait 3");
			Assert.Same(entering, At(0, 1));
		}

		[Fact]
		public void TurtleWalksOffTheEdgeClearingTheJamBearAndTheDogWalksItsRoadToItsFriend()
		{
			string screen = Level("st011");
			Assert.Equal(3, Goals(screen));
			Assert.IsType<Turtle>(At(4, 3));

			screen = Run("swap 5 2 5 1", "wait 3");
			Assert.Equal(0, OnBoard<Turtle>() + OnBoard<Juice>());
			Assert.Equal(1, Goals(screen));

			Run("swap 1 1 2 1", "wait 4");
			// Animal is the common type, so this counts the bear and the dog together.
			Assert.Equal(0, OnBoard<Animal>());
			Assert.Contains("[LevelComplete]", Run("wait 20"));
		}

		[Fact]
		public void ALizardComesOutOfItsHoleClimbsAndIsCollectedByABlast()
		{
			Level("st012");
			Run("swap 4 5 4 4", "wait 3");
			Assert.IsType<Lizard>(At(1, 0));

			Run("tap 2 1", "tap 2 1", "wait 3");

			Assert.Equal(0, OnBoard<Lizard>());
			Assert.Contains("[LevelComplete]", Run("wait 20"));
		}

		[Fact]
		public void AColorBottleFillsWithMatchedBerriesOfItsColourAndCountsWhenFull()
		{
			Level("st013");
			Assert.IsType<ColorBottle>(At(5, 0));

			Run("swap 4 2 4 1", "wait 3");

			Assert.Equal(0, OnBoard<ColorBottle>());
			Assert.Contains("[LevelComplete]", Run("wait 20"));
		}

		[Fact]
		public void AWonPhotoLevelUnlocksAJournalPhotoFragmentKeptInTheSave()
		{
			Level("st007");
			Run("swap 2 1 3 1", "wait 20");
			Assert.Single(GameController.Instance.Journal.Photos[0].GetUnlockedFragments());

			// The scene is rebuilt on the same save, as Restart does, but without running any
			// frame, and the unlocked fragment is still there.
			string data = Application.persistentDataPath;
			Host.Reset();
			Wiring.Reset();
			Host.Configure(data, 1);
			new Scene(_screen).BuildGame();
			Assert.Single(GameController.Instance.Journal.Photos[0].GetUnlockedFragments());
		}

		[Fact]
		public void APhotoLevelWonWithEveryFragmentUnlockedStillEndsAndUnlocksNothing()
		{
			// The saved photo entries are written before the level starts; after the win OldTown
			// keeps its value and no random fragment is left to unlock.
			var saved = Assets.Scripts.Core.StorageController.Instance.Progress.HistoricalPhotos;
			saved["OldTown"] = 63;
			saved["Harbour"] = 511;
			Level("st007");

			Assert.Contains("[LevelComplete]", Run("swap 2 1 3 1", "wait 20"));
			Assert.Equal(63, saved["OldTown"]);
			Assert.Null(GameController.Instance.Journal.GetRandomPhotoFragment());
		}
	}
}
