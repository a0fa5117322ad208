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
	/// Every test that runs the engine is in the "engine" collection, as the engine is one per process.
	/// </summary>
	[Collection("engine")]
	public abstract class GameTest : IDisposable
	{
		protected readonly StringWriter _screen = new StringWriter();
		protected readonly Scene _scene;

		protected GameTest()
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

		protected string Run(params string[] commands)
		{
			_screen.GetStringBuilder().Clear();
			foreach (string c in commands)
			{
				Assert.True(_scene.Run(c), c);
			}
			_scene.Print();
			return _screen.ToString();
		}

		/// <summary>
		/// The game starts again on the same save; the screen a frame later.
		/// </summary>
		protected string Restart()
		{
			string data = Application.persistentDataPath;
			Host.Reset();
			Wiring.Reset();
			Host.Configure(data, 1);
			_scene.BuildGame();
			return Run("frames 1");
		}

		protected static int Chip(int x, int y)
		{
			Slot s = FieldAssistant.Instance.GetSlot(x, y);
			return s && s.GetChip() is Berry b ? b.id : -1;
		}

		/// <summary>
		/// A swap of two neighbours that lines up three berries of one colour.
		/// </summary>
		protected static (int, int, int, int) FindMove(int colour = -1)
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

		protected string StartLevel(string levels = null)
		{
			if (levels != null) AssetBundlesLoader.Instance.bundlesRoot = Path.Combine(AppContext.BaseDirectory, "Levels", levels);
			Run("click Play");
			return Run("click Play", "wait 3");
		}

	}
}
