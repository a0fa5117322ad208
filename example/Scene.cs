// The host's scene builder: makes the scenes' objects in code, feeds commands to the engine and prints what a player would see.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Example
{
	public class Scene
	{
		public const string Commands = "wait <seconds> | frames <n> | quit";

		readonly TextWriter _out;

		public Scene(TextWriter output)
		{
			_out = output;
		}

		public void BuildGame()
		{
			_out.WriteLine("scene: the main scene's game objects are not in the build yet");
		}

		public void BuildEditor()
		{
			_out.WriteLine("scene: the level editor is not in the build yet");
		}

		public bool Run(string command)
		{
			string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (words[0])
			{
				case "wait":
					Host.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
					return true;
				case "frames":
					Host.Frames(int.Parse(words[1]));
					return true;
			}
			return false;
		}

		public void Print()
		{
			_out.WriteLine("frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		}
	}
}
