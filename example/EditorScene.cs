// The host's level editor scene: the editor's canvas, panels, tile prototypes and goal templates made in code, as the editor's scene and prefabs hold them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using M3Creator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
	public static class EditorScene
	{
		/// <summary>
		/// The tile prototypes (kind, id, name, attributes with their first values), one for each id that
		/// LevelCreator's readers give; fruit, bombPower and lizardCol values have an id each.
		/// </summary>
		static IEnumerable<string> Tiles()
		{
			for (int v = 0; v <= 5; v++) yield return $"chip {v} Fruit{v} fruit={v}";
			for (int v = 0; v <= 5; v++) yield return $"chip {40 + v} Star{v} fruit={v} star=true";
			for (int v = 1; v <= 8; v++) yield return $"chip {20 + v} Bomb{v} bombPower={v}";
			for (int v = 0; v <= 5; v++) yield return $"chip {80 + v} Lizard{v} lizardCol={v} lizardStartCol=-1 lizardBirth=true lizardExtBirth=false";
			string[] rest =
			{
				"chip 12 Mud mud=1", "chip 13 LadyBug ladyBug=3", "block 17 ColorBlock blockCol=0 block=1", "chip 31 AddMove addMove=5",
				"chip 51 GardenBox gardenBox=1", "chip 52 Turtle turtle=true moveRight=false colors=", "chip 53 FruitBox fruitBox=true", "chip 56 Umbrella umb=1 umbC=",
				"onchip 100 Rope rope=1", "onchip 101 Block block=1", "onchip 102 Ice ice=1", "ability 103 Rock rock=1",
				"onchip 104 Snail snail=true sleepMoves=0 movingSpeed=1 afterIdleDelay=0 afterLockingDelay=0 afterMovingDelay=0",
				"ability 105 Water water=true whole=false", "onchip 106 Yogurt yogurt=1", "onchip 108 Soil soil=1",
				"substrate 200 RabbitHole rabbitHole=1", "substrate 202 Stream streamNum=1 streamLen=1 streamCel=false", "substrate 203 Leaf leaf=1",
				"substrate 204 Border borderR=true borderL=false borderD=false borderU=false", "substrate 205 Collector collector=true",
				"substrate 206 Animal animalId=1 animalTarget=false animalRoadId=0",
			};
			foreach (string t in rest) yield return t;
		}

		static readonly string[] Goals =
		{
			"Goal1", "Goal2", "StarGoal1", "StarGoal2", "SnailGoal", "TurtleGoal", "FruitsBasketGoal", "Nuts", "Shovel",
			"Jam total artSkinId chance maxOnField gPriority", "LizardSettings squidLevelTarget gPriority",
			"PhotoFragment photo offsetX offsetY gridSizeX gridSizeY gPriority",
		};

		/// <summary>
		/// Builds the editor scene and wakes it: an overlay canvas at the screen's centre with the grid, the
		/// level's inputs and buttons, the goal panel, and the (closed) tile and cell panels.
		/// </summary>
		public static void Build()
		{
			GameObject manager = Make("PrefabManager", null, typeof(PrefabManager));
			foreach (string line in Tiles())
			{
				string[] w = line.Split(' ');
				Type kind = w[0] == "block" ? typeof(ColorBlockChip) : w[0].EndsWith("chip") ? typeof(BaseChip) : w[0] == "substrate" ? typeof(BaseSubstrate) : typeof(BaseAbility);
				BaseTile tile = (BaseTile)Prefab(w[2], w[0] == "onchip" ? typeof(BaseAbility) : kind).GetComponent(typeof(BaseTile));
				tile.id = int.Parse(w[1]);
				tile.attributes = w.Skip(3).Select(a => new XmlAddAttribute { attName = a.Split('=')[0], attValue = a.Split('=')[1] }).ToArray();
				if (tile is BaseAbility ability) ability.onChip = w[0] == "onchip";
				manager.GetComponent<PrefabManager>().prefs.Add(tile);
			}

			GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			canvas.SetActive(false);
			RectTransform canvasRect = canvas.GetComponent<RectTransform>();
			canvasRect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

			SelectionPanel selection = Node<SelectionPanel>("Tiles", canvasRect);
			Set(selection, "_itemPrefab", Prefab("Item", typeof(Button)).GetComponent<Button>());
			CellInfoPanel info = Node<CellInfoPanel>("CellInfo", canvasRect);
			Set(info, "_birthToggle", Node<Toggle>("Birth", info.transform));
			Set(info, "_attributePrefab", Prefab("Attribute", typeof(InputField)).GetComponent<InputField>());
			GoalPanel goals = Node<GoalPanel>("Goals", canvasRect);
			M3CreatorController controller = Node<M3CreatorController>("Field", canvasRect);
			Set(controller, "_fieldSizeX", 11);
			Set(controller, "_fieldSizeY", 9);
			Set(controller, "chosePanel", selection);
			Set(controller, "_infoPanel", info);
			Set(controller, "_goalsPanel", goals);
			Set(controller, "_cellPrefab", Prefab("Cell", typeof(RectTransform), typeof(Button), typeof(Cell)).GetComponent<Cell>());
			Set(controller, "_canvasRect", canvasRect);

			LevelCreator creator = Node<LevelCreator>("Level", canvasRect);
			Set(creator, "_levelNumInp", Node<InputField>("LevelNum", creator.transform));
			InputField[] chances = new[] { 0, 1, 2, 3, 4, 5, 10 }.Select(c => Node<InputField>("Chance" + c, creator.transform)).ToArray();
			foreach (InputField chance in chances) chance.text = "0";
			Set(creator, "_fruitsChanceInp", chances);
			creator.goalsTemplate = Goals.Select(GoalTemplate).ToArray();
			foreach (MonoBehaviour c in new MonoBehaviour[] { selection, info, goals, controller, creator }) Wire(c, 1);
			Button(creator.transform, "Save", creator.CreateLevel);
			Button(creator.transform, "Load", creator.LoadLevel);
			Button(info.transform, "CloseInfo", controller.CloseInfoPanel);
			foreach (Goal template in creator.goalsTemplate)
			{
				Button(goals.transform, "Add" + template.elementName, () => goals.AddGoal(template));
			}
			Transform tools = new GameObject("Tools", typeof(RectTransform)).transform;
			tools.SetParent(canvasRect, false);
			Button(tools, "ChooseTile", controller.OpenSelectionPanelB);
			Button(tools, "ClearSelection", controller.ClearSelection);
			Button(tools, "ClearField", controller.ClearField);
			selection.gameObject.SetActive(false);
			info.gameObject.SetActive(false);
			manager.SetActive(true);
			canvas.SetActive(true);
		}

		/// <summary>
		/// A goal template: its element, an "Active" toggle and one input a attribute (color, count, chance,
		/// maxOnField, gPriority unless named).
		/// </summary>
		static Goal GoalTemplate(string line)
		{
			string[] w = line.Split(' ');
			string[] atts = w.Length > 1 ? w.Skip(1).ToArray() : new[] { "color", "count", "chance", "maxOnField", "gPriority" };
			GameObject go = Prefab(w[0]);
			Goal goal = go.AddComponent<Goal>();
			goal.elementName = w[0];
			goal.attributes = atts.Select(a => new XmlAddAttribute { attName = a, attValue = "" }).ToArray();
			Set(goal, "_toggle", Node<Toggle>("Active", go.transform));
			Set(goal, "_inputs", atts.Select(a => Node<InputField>(a, go.transform)).ToArray());
			return goal;
		}

		static T Node<T>(string name, Transform parent) where T : Component
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// The inspector's value for a serialized field.
		/// </summary>
		static void Set(object component, string field, object value)
		{
			component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
		}

		/// <summary>
		/// The editor's commands: set &lt;input&gt; &lt;text&gt;, longpress &lt;x&gt; &lt;y&gt; on a grid cell, rightclick.
		/// </summary>
		public static void Run(string[] w, TextWriter output)
		{
			M3CreatorController controller = M3CreatorController.Instance;
			switch (w[0])
			{
				case "set":
					InputField input = UnityEngine.Object.FindObjectsOfType<InputField>().LastOrDefault(i => Path(i.transform).EndsWith("/" + w[1]) || i.name == w[1]);
					if (input == null) output.WriteLine("no input " + w[1] + " on the screen");
					else input.text = string.Join(" ", w.Skip(2));
					break;
				case "longpress":
					Transform cell = controller == null ? null : controller.transform.Find("Cell_" + w[1] + "_" + w[2]);
					if (cell == null)
					{
						output.WriteLine("no editor cell " + w[1] + " " + w[2]);
						return;
					}
					Host.SetPointer(cell.position, true);
					Host.RunFor(0.6f);
					Host.SetPointer(cell.position, false);
					break;
				case "rightclick":
					if (controller != null) controller.ProcessRightClick();
					break;
			}
			Host.Frame();
		}

		/// <summary>
		/// The editor as its user sees it: the grid (x an inactive cell, . an empty one, else the chip's id;
		/// ^ a birth cell, +id each ability and substrate), the selected cell, and each panel's controls.
		/// False when there is no editor.
		/// </summary>
		public static bool Print(TextWriter output)
		{
			M3CreatorController controller = M3CreatorController.Instance;
			if (controller == null) return false;
			Vector2Int size = controller.GetFieldSize();
			string[,] tokens = new string[size.x, size.y];
			for (int x = 0; x < size.x; x++)
				for (int y = 0; y < size.y; y++)
					tokens[x, y] = Token(controller.transform.Find("Cell_" + x + "_" + y).GetComponent<Cell>());
			int width = tokens.Cast<string>().Max(t => t.Length) + 1;
			for (int y = size.y - 1; y >= 0; y--)
			{
				output.WriteLine((y.ToString().PadLeft(2) + " |" + string.Concat(Enumerable.Range(0, size.x).Select(x => " " + tokens[x, y].PadRight(width - 1)))).TrimEnd());
			}
			output.WriteLine(("    " + string.Concat(Enumerable.Range(0, size.x).Select(x => " " + x.ToString().PadRight(width - 1)))).TrimEnd());
			Cell selected = controller.GetSelectedCell();
			output.WriteLine("selected: " + (selected != null ? selected.name : "none"));
			foreach (Transform panel in controller.GetCanvasRect())
			{
				if (panel != controller.transform && panel.gameObject.activeSelf) output.WriteLine("[" + panel.name + "] " + Controls(panel));
			}
			return true;
		}

		static string Token(Cell cell)
		{
			BaseChip chip = cell.GetChip();
			string token = !cell.isCellActive ? "x" : chip != null ? chip.id.ToString() : ".";
			if (cell.isCellBirth) token += "^";
			IEnumerable<BaseTile> tiles = cell.substrates.Cast<BaseTile>().Concat(cell.abilities.Values);
			if (chip != null) tiles = tiles.Concat(chip.abilities.Values);
			return token + string.Concat(tiles.Select(t => "+" + t.id));
		}

		static string Controls(Transform root)
		{
			List<string> parts = new List<string>();
			foreach (Transform child in root)
			{
				if (!child.gameObject.activeSelf) continue;
				InputField input = child.GetComponent<InputField>();
				Toggle toggle = child.GetComponent<Toggle>();
				TMP_Text text = child.GetComponent<TMP_Text>();
				string inner = Controls(child);
				if (input != null) parts.Add(child.name + "=" + input.text);
				else if (toggle != null) parts.Add(child.name + (toggle.isOn ? ":on" : ":off"));
				else if (child.GetComponent<Button>() != null) parts.Add("<" + child.name + ">");
				else if (text != null && text.text != "") parts.Add(text.text);
				else if (inner != "") parts.Add(child.name.StartsWith("_") ? inner : child.name + "{" + inner + "}");
			}
			return string.Join(" ", parts);
		}

		static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
