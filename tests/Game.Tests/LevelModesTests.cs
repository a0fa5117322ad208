using System;
using System.IO;
using Assets.Scripts.Core;
using Match3Engine;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	[Collection("engine")]
	public class LevelModesTests : GameTest
	{
		readonly ITestOutputHelper _out;
		public LevelModesTests(ITestOutputHelper o) { _out = o; }

		void Modes(int level, int limit = 2)
		{
			AssetBundlesLoader.Instance.bundlesRoot = Path.Combine(AppContext.BaseDirectory, "Levels", "modes");
			StorageController.Instance.SavesData.Progress.Match3Level = level;
			ResourceManager.GetGameSettings().playableLevelsLimit = limit;
		}

		[Fact]
		public void Explore()
		{
			Modes(3, 3);
			_out.WriteLine(Run("click Play"));
			_out.WriteLine(Run("click Play", "wait 3"));
			_out.WriteLine("fue " + (FUEController.fueInProgress != null) + " " + FUEController.fueInProgress?.action);
			var (x, y, x2, y2) = FindMove(1);
			_out.WriteLine(Run($"swap {x} {y} {x2} {y2}", "wait 4"));
			_out.WriteLine("fue " + (FUEController.fueInProgress != null) + " " + FUEController.fueInProgress?.action);
			(x, y, x2, y2) = FindMove(2);
			_out.WriteLine(Run($"swap {x} {y} {x2} {y2}", "wait 4"));
			_out.WriteLine("fue " + (FUEController.fueInProgress != null) + " " + FUEController.fueInProgress?.action);
			_out.WriteLine(string.Join("\n", Host.Exceptions));
		}
	}
}
