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
		static (int, int, int, int) FindMove()
		{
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
								if (Id(cx + k, cy, x, y, x2, y2) == id && Id(cx + k + 1, cy, x, y, x2, y2) == id && Id(cx + k + 2, cy, x, y, x2, y2) == id) return (x, y, x2, y2);
								if (Id(cx, cy + k, x, y, x2, y2) == id && Id(cx, cy + k + 1, x, y, x2, y2) == id && Id(cx, cy + k + 2, x, y, x2, y2) == id) return (x, y, x2, y2);
							}
						}
					}
			throw new InvalidOperationException("no move on the board");
		}

		string StartLevel()
		{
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
	}
}
