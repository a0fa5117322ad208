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
		/// <summary>
		/// Printed after a command Run does not know.
		/// </summary>
		public const string Commands = "wait <seconds> | frames <n> | click <button> | down|move|up|tap <x> <y> | swap <x> <y> <x2> <y2> | key <name> | focus on|off | " + BadgesAndInvites.Commands + " | " + TournamentsAndPushes.Commands + " | set <input> <text> | longpress <x> <y> | rightclick | message <object> <method> [text] | quit";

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
			EditorScene.Build();
			Host.Frame();
		}

		public bool Run(string command)
		{
			string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Parses with the invariant culture; a word that is not a number throws.
			int N(int i) => int.Parse(w[i], CultureInfo.InvariantCulture);
			switch (w[0])
			{
				case "wait":
					Host.RunFor(float.Parse(w[1], CultureInfo.InvariantCulture));
					return true;
				case "set":
				case "longpress":
				case "rightclick":
					// These commands go to the editor scene, which writes its own output.
					EditorScene.Run(w, _out);
					return true;
				case "frames":
					Host.Frames(N(1));
					return true;
				case "click":
					// Matches a Button or Toggle by object name or by the end of its scene path,
					// so click Popup/Buy selects a Buy button under Popup; among several matches
					// the last one found wins.
					Selectable button = UnityEngine.Object.FindObjectsOfType<Selectable>().LastOrDefault(b => (b is Button || b is Toggle) && (b.gameObject.name == w[1] || Path(b.transform).EndsWith("/" + w[1])));
					// A missing or disabled button is reported but still returns true, so it is
					// not also printed as an unknown command.
					if (button == null || !button.IsInteractable())
					{
						_out.WriteLine(button == null ? "no button " + w[1] + " on the screen" : "button " + w[1] + " is disabled");
						return true;
					}
					try
					{
						if (button is Toggle toggle) toggle.isOn = !toggle.isOn;
						else ((Button)button).onClick.Invoke();
					}
					catch (Exception e)
					{
						// Exceptions thrown by the handler are logged, so the frame below still
						// runs and the loop goes on.
						Debug.LogException(e);
					}
					Host.Frame();
					return true;
				case "server":
				case "facebook":
					// Tournament commands are tried first; a command neither handler takes returns
					// false and is reported as unknown.
					return TournamentsAndPushes.Command(w) || BadgesAndInvites.Command(w);
				case "key":
					// Key names are case-insensitive; two frames follow the press.
					Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					Host.Frames(2);
					return true;
				case "focus":
					Host.Focus(w[1] == "on");
					Host.Frame();
					return true;
				case "message":
					// Words from the fourth on are rejoined with single spaces, so message Obj Say
					// hello world sends hello world.
					if (!Host.SendMessage(w[1], w[2], w.Length > 3 ? string.Join(" ", w, 3, w.Length - 3) : ""))
						_out.WriteLine("no object " + w[1]);
					return true;
				case "down":
				case "move":
				case "up":
					// down and move press the pointer, up releases it; each takes one frame.
					Pointer(N(1), N(2), w[0] != "up");
					return true;
				case "tap":
					Pointer(N(1), N(2), true);
					Pointer(N(1), N(2), false);
					return true;
				case "swap":
					Pointer(N(1), N(2), true);
					// Swap presses on the first cell, drags to the second while still pressed,
					// then releases there: three frames.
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
			// With no field loaded the slot stays null and the cell is reported as missing.
			Slot slot = FieldAssistant.HasInstance && FieldAssistant.Instance.field != null ? FieldAssistant.Instance.GetSlot(x, y) : null;
			if (slot == null)
			{
				_out.WriteLine("no board cell " + x + " " + y);
				return;
			}
			// The slot's world position goes through the field camera to a screen point.
			Host.SetPointer(FieldCamera.Instance.camera.WorldToScreenPoint(slot.transform.position), pressed);
			Host.Frame();
		}

		public void Print()
		{
			_out.WriteLine("frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
			// While the editor scene prints, nothing else does.
			if (EditorScene.Print(_out)) return;
			if (FieldAssistant.HasInstance && FieldAssistant.Instance.field != null && GameController.Instance.isMatch3Mode)
			{
				PrintBoard(FieldAssistant.Instance.field);
			}
			foreach (UIBaseWindow window in UIMainController.Instance.windowsRoot.GetComponentsInChildren<UIBaseWindow>())
			{
				// In match-3 mode the game window is skipped; the board and the HUD stand in for
				// it.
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
			// Rows print from the top (height - 1) down to 0, each labelled with its y padded to
			// two characters.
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
			// Lists slots top row first, then left to right, with the ability names of the slot
			// and its chip and the substrates in its children (walls with their side); slots with
			// none are dropped, giving entries such as 3,5 Ice+Grass.
			var layers = FieldAssistant.Instance.allSlots.Where(s => s).OrderByDescending(s => s.y).ThenBy(s => s.x)
				.Select(s => (s, names: s.GetAbilities().Concat(s.GetChip() ? s.GetChip().GetAbilities() : new Match3Engine.Core.Ability.Ability[0]).Select(a => a.GetType().Name)
					.Concat(s.GetComponentsInChildren<Substrate>().Select(p => p is Wall w ? "Wall" + w.wallSide : p.GetType().Name)).ToList()))
				.Where(c => c.names.Count > 0).Select(c => c.s.x + "," + c.s.y + " " + string.Join("+", c.names));
			if (layers.Any()) _out.WriteLine("[layers] " + string.Join(" | ", layers));
		}

		/// <summary>
		/// One token a slot: a berry's colour, B<radius> a bomb, R a rocket, * a rainbow, . an empty slot,
		/// # a blocked one, and the first letters of any other piece; ! marks a chip the hint flashes.
		/// </summary>
		static string Token(Slot slot)
		{
			// Null slots inside the field's bounds print as a blank.
			if (slot == null) return " ";
			Chip chip = slot.GetChip();
			if (chip == null) return ".";
			Animation animation = chip.GetComponentInChildren<Animation>(true);
			return Piece(chip) + (animation != null && animation.IsPlaying(Constants.CHIP_HINT_ANIM) ? "!" : "");
		}

		static string Piece(Chip chip)
		{
			// Cases are tested in order, so a chip matching an earlier case never reaches a later
			// one.
			switch (chip)
			{
				case Berry b: return b.id.ToString();
				case BombRocket _: return "R";
				case Bomb bomb: return "B" + bomb.Radius;
				case Rainbow _: return "*";
				case Empty _: return "#";
			}
			// Any other chip shows the first two letters of its class name.
			return chip.GetType().Name.Substring(0, 2);
		}

		void PrintTexts(string title, Transform root)
		{
			// A component belongs to root unless it sits under another window nested inside root;
			// nested windows print under their own title instead.
			bool Own(Component c) => root.GetComponentsInChildren<UIBaseWindow>().All(w => w.transform == root || !c.transform.IsChildOf(w.transform));
			var texts = root.GetComponentsInChildren<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text) && Own(t))
				.Select(t => t.gameObject.name + ": " + t.GetParsedText());
			// Buttons and toggles print in angle brackets, with on added for a toggle that is on.
			var buttons = root.GetComponentsInChildren<Selectable>().Where(b => Own(b) && (b is Button || b is Toggle))
				.Select(b => "<" + b.gameObject.name + (b is Toggle t && t.isOn ? " on" : "") + ">");
			string line = string.Join(" | ", texts.Concat(buttons));
			_out.WriteLine(title + " " + line);
		}

		static string Path(Transform t)
		{
			// Builds the name path from the scene root, which click compares against.
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
