using System;
using System.IO;
using Example;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game as the start command runs it: the host's scene, typed commands, the printed screen.
	/// </summary>
	[Collection("engine")]
	public class PlayTests : IDisposable
	{
		readonly StringWriter _screen = new StringWriter();
		readonly Scene _scene;

		public PlayTests()
		{
			Host.Reset();
			Wiring.Reset();
			string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Host.Configure(data, 1);
			_scene = new Scene(_screen);
			_scene.BuildGame();
		}

		public void Dispose()
		{
			Host.Reset();
		}

		string Run(params string[] commands)
		{
			_screen.GetStringBuilder().Clear();
			foreach (string c in commands)
			{
				Assert.True(_scene.Run(c), c);
			}
			_scene.Print();
			return _screen.ToString();
		}

		static int Chip(int x, int y)
		{
			Slot s = FieldAssistant.Instance.GetSlot(x, y);
			return s && s.GetChip() is Berry b ? b.id : -1;
		}

		/// <summary>
		/// A swap of two neighbours that lines up three berries of one colour.
		/// </summary>
		static (int, int, int, int) FindMove(int colour = -1)
		{
			(int, int, int, int)? first = null;
			Field f = FieldAssistant.Instance.field;
			int Id(int x, int y, int ax, int ay, int bx, int by)
			{
				if (x == ax && y == ay) return Chip(bx, by);
				if (x == bx && y == by) return Chip(ax, ay);
				return x < 0 || y < 0 || x >= f.width || y >= f.height ? -2 : Chip(x, y);
			}
			for (int x = 0; x < f.width; x++)
				for (int y = 0; y < f.height; y++)
					foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
					{
						int x2 = x + dx, y2 = y + dy;
						if (x2 >= f.width || y2 >= f.height || Chip(x, y) < 0 || Chip(x2, y2) < 0) continue;
						foreach (var (cx, cy) in new[] { (x, y), (x2, y2) })
						{
							int id = Id(cx, cy, x, y, x2, y2);
							for (int k = -2; k <= 0; k++)
							{
								bool line = Id(cx + k, cy, x, y, x2, y2) == id && Id(cx + k + 1, cy, x, y, x2, y2) == id && Id(cx + k + 2, cy, x, y, x2, y2) == id
									|| Id(cx, cy + k, x, y, x2, y2) == id && Id(cx, cy + k + 1, x, y, x2, y2) == id && Id(cx, cy + k + 2, x, y, x2, y2) == id;
								if (line && (id == colour || colour < 0)) return (x, y, x2, y2);
								if (line) first ??= (x, y, x2, y2);
							}
						}
					}
			return first ?? throw new InvalidOperationException("no move on the board");
		}

		string StartLevel(string levels = null)
		{
			if (levels != null) AssetBundlesLoader.Instance.bundlesRoot = Path.Combine(AppContext.BaseDirectory, "Levels", levels);
			Run("click Play");
			return Run("click Play", "wait 3");
		}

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
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
					Assert.True(Chip(i, j) >= 0, "every slot is refilled");
		}

		void PlayUntilTheBoardCloses(int colour)
		{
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
			string data = Application.persistentDataPath;
			Host.Reset();
			Wiring.Reset();
			Host.Configure(data, 1);
			new Scene(_screen).BuildGame();
			Assert.Contains("levelMatch3TextElement: 2", Run("frames 1"));
		}

		[Fact]
		public void OutOfMovesSellsMovesForCoinsOrEndsTheLevelForAHeart()
		{
			StartLevel("lose");
			PlayUntilTheBoardCloses(1);
			Assert.Contains("[OutOfMoves] _specialCounter: 40 | priceText: 900 | movesText: +5", Run("wait 1"));
			GameController.Instance.AddCoins(1000);

			string screen = Run("click BuyMoves", "wait 1");

			Assert.DoesNotContain("[OutOfMoves]", screen);
			Assert.Contains("movesText: 5", screen);
			Assert.Equal(100, GameController.Instance.GetCoins());
			PlayUntilTheBoardCloses(1);
			screen = Run("click GiveUp", "wait 1");
			Assert.Contains("[GameUI] heartsCountTextElement: 4", screen);
			Assert.False(GameController.Instance.isMatch3Mode);
		}
	}
}
