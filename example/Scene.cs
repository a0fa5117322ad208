// The host's scene runner: builds a scene, feeds commands to the engine and prints what a player would see.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public class Scene
	{
		public const string Commands = "wait <seconds> | frames <n> | click <button> | down|move|up|tap <x> <y> | swap <x> <y> <x2> <y2> | quit";

		readonly TextWriter _out;

		public Scene(TextWriter output)
		{
			_out = output;
		}

		public void BuildGame()
		{
			GameScene.Build();
			Host.Frame();
		}

		public void BuildEditor()
		{
			_out.WriteLine("scene: the level editor is not in the build yet");
		}

		public bool Run(string command)
		{
			string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int N(int i) => int.Parse(w[i], CultureInfo.InvariantCulture);
			switch (w[0])
			{
				case "wait":
					Host.RunFor(float.Parse(w[1], CultureInfo.InvariantCulture));
					return true;
				case "frames":
					Host.Frames(N(1));
					return true;
				case "click":
					Button button = UnityEngine.Object.FindObjectsOfType<Button>().LastOrDefault(b => b.gameObject.name == w[1] || Path(b.transform).EndsWith("/" + w[1]));
					if (button == null)
					{
						_out.WriteLine("no button " + w[1] + " on the screen");
						return true;
					}
					try
					{
						button.onClick.Invoke();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					Host.Frame();
					return true;
				case "down":
				case "move":
				case "up":
					Pointer(N(1), N(2), w[0] != "up");
					return true;
				case "tap":
					Pointer(N(1), N(2), true);
					Pointer(N(1), N(2), false);
					return true;
				case "swap":
					Pointer(N(1), N(2), true);
					Pointer(N(3), N(4), true);
					Pointer(N(3), N(4), false);
					return true;
			}
			return false;
		}

		/// <summary>
		/// The pointer over a board cell, pressed or released, for one frame.
		/// </summary>
		void Pointer(int x, int y, bool pressed)
		{
			Slot slot = FieldAssistant.HasInstance ? FieldAssistant.Instance.GetSlot(x, y) : null;
			if (slot == null)
			{
				_out.WriteLine("no board cell " + x + " " + y);
				return;
			}
			Host.SetPointer(FieldCamera.Instance.camera.WorldToScreenPoint(slot.transform.position), pressed);
			Host.Frame();
		}

		public void Print()
		{
			_out.WriteLine("frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
			if (FieldAssistant.HasInstance && FieldAssistant.Instance.field != null && GameController.Instance.isMatch3Mode)
			{
				PrintBoard(FieldAssistant.Instance.field);
			}
			foreach (UIBaseWindow window in UIMainController.Instance.windowsRoot.GetComponentsInChildren<UIBaseWindow>())
			{
				if (window is UIGameWindow && GameController.Instance.isMatch3Mode) continue;
				PrintTexts("[" + window.gameObject.name + "]", window.transform);
			}
			if (HUDController.HasInstance && GameController.Instance.isMatch3Mode)
			{
				PrintTexts("[HUD]", HUDController.Instance.transform);
			}
		}

		void PrintBoard(Field field)
		{
			for (int y = field.height - 1; y >= 0; y--)
			{
				StringBuilder row = new StringBuilder(y.ToString().PadLeft(2) + " |");
				for (int x = 0; x < field.width; x++)
				{
					row.Append(' ').Append(Token(FieldAssistant.Instance.GetSlot(x, y)).PadRight(2));
				}
				_out.WriteLine(row.ToString().TrimEnd());
			}
			_out.WriteLine("    " + string.Concat(Enumerable.Range(0, field.width).Select(x => " " + x.ToString().PadRight(2))));
		}

		/// <summary>
		/// One token a slot: a berry's colour, B<radius> a bomb, R a rocket, * a rainbow, . an empty slot,
		/// # a blocked one, and the first letters of any other piece.
		/// </summary>
		static string Token(Slot slot)
		{
			if (slot == null) return " ";
			Chip chip = slot.GetChip();
			if (chip == null) return ".";
			switch (chip)
			{
				case Berry b: return b.id.ToString();
				case BombRocket _: return "R";
				case Bomb bomb: return "B" + bomb.Radius;
				case Rainbow _: return "*";
				case Empty _: return "#";
			}
			return chip.GetType().Name.Substring(0, 2);
		}

		void PrintTexts(string title, Transform root)
		{
			var texts = root.GetComponentsInChildren<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text) && root.GetComponentsInChildren<UIBaseWindow>().All(w => w.transform == root || !t.transform.IsChildOf(w.transform)))
				.Select(t => t.gameObject.name + ": " + t.GetParsedText());
			var buttons = root.GetComponentsInChildren<Button>().Where(b => b.transform.parent == root).Select(b => "<" + b.gameObject.name + ">");
			string line = string.Join(" | ", texts.Concat(buttons));
			_out.WriteLine(title + " " + line);
		}

		static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
