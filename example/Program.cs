// The host: builds the scene in code, runs the engine's frames and reads typed commands from standard input.
using System;
using System.IO;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Without arguments the host runs the game scene.
			string mode = args.Length > 0 ? args[0] : "game";
			string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), ".gamedata");
			// An unset or non-numeric GAME_SEED falls back to 1.
			int seed = int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int s) ? s : 1;
			Host.Configure(data, seed);
			Scene scene = new Scene(Console.Out);
			if (mode == "game") scene.BuildGame();
			else if (mode == "editor") scene.BuildEditor();
			else { Console.WriteLine("usage: -- game | -- editor"); return 2; }
			scene.Print();
			string line;
			// Reads until input ends or quit; blank lines and lines starting with # are skipped
			// without printing, and every other command is echoed, run, then followed by a fresh
			// print.
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line == "quit") break;
				Console.WriteLine("> " + line);
				if (!scene.Run(line)) Console.WriteLine("unknown command: " + line + " (" + Scene.Commands + ")");
				scene.Print();
			}
			// Reached on quit or end of input; only a bad mode returns 2.
			Host.Quit();
			return 0;
		}
	}
}
