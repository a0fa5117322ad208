/*
 * Drives the level editor scene through the same command runner as the game tests and checks
 * cells, chips, on-screen panels and the level XML under persistentDataPath/Levels. Editor starts
 * each test from a freshly built editor, Cell finds a grid cell by its Cell_x_y name, Paint turns
 * a tile and cells into clicks, and Load writes a small file and loads it. The last test hands a
 * saved file to the game scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Example;
using M3Creator;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The level editor scene (-- editor): painting the grid, the cell panel, saving and loading level XML,
	/// and a saved level played by the game.
	/// </summary>
	[Collection("engine")]
	public class EditorTests : GameTest
	{
		string Editor(params string[] commands)
		{
			Host.Reset();
			Wiring.Reset();
			_scene.BuildEditor();
			return Run(commands);
		}

		static Cell Cell(int x, int y)
		{
			// Find returns null for a name outside the grid, and GetComponent on that null then
			// throws.
			return M3CreatorController.Instance.transform.Find("Cell_" + x + "_" + y).GetComponent<Cell>();
		}

		static string LevelFile(string name)
		{
			return Path.Combine(Application.persistentDataPath, "Levels", name);
		}

		static string[] Paint(string tile, params string[] cells)
		{
			// Paint("Ice", "Cell_4_2") gives "click ChooseTile", "click Ice", "click Cell_4_2".
			return new[] { "click ChooseTile", "click " + tile }.Concat(cells.Select(c => "click " + c)).ToArray();
		}

		/// <summary>
		/// Writes st9.xml with these rows under a Level and loads it into the editor; the log lines that came out.
		/// </summary>
		List<string> Load(string rows)
		{
			Editor();
			Directory.CreateDirectory(Path.GetDirectoryName(LevelFile("st9.xml")));
			File.WriteAllText(LevelFile("st9.xml"), "<root><Level><Goal1 color=\"2\" count=\"7\"/>" + rows + "</Level></root>");
			List<string> log = new List<string>();
			// The finally unhooks the log even when Run throws, so later tests do not add to this
			// list.
			Debug.OnLog += log.Add;
			try
			{
				Run("set LevelNum 9", "click Load");
			}
			finally
			{
				Debug.OnLog -= log.Add;
			}
			return log;
		}

		[Fact]
		public void TheGridIsBuiltAtStartWithEveryCellInItsPlace()
		{
			string screen = Editor("frames 1");

			// Row 8 shows 11 empty cells, x 0 to 10; carriage returns are dropped so the check
			// holds with either line ending.
			Assert.Contains(" 8 | . . . . . . . . . . .\n", screen.Replace("\r", ""));
			// Both positions fit 100 units per cell around cell (5, 4): (3 − 5) × 100 = −200, (10
			// − 5) × 100 = 500.
			Assert.Equal(new Vector3(-200, -200, 0), Cell(3, 2).transform.localPosition);
			Assert.Equal(new Vector3(500, 400, 0), Cell(10, 8).transform.localPosition);
		}

		[Fact]
		public void AChosenTileIsPaintedOnEveryClickedCellAndAnAbilityGoesOntoTheChip()
		{
			Editor(Paint("Fruit3", "Cell_3_2", "Cell_4_2"));

			string screen = Run(Paint("Ice", "Cell_4_2", "Cell_5_2"));

			// Ice becomes ability 102 on the chip where one is present (4, 2); on the empty cell
			// (5, 2) the screen shows +102 but no chip is made.
			Assert.Contains(" 2 | .     .     .     3     3+102 .+102", screen);
			Assert.Equal(102, Cell(4, 2).GetChip().GetAbilityById(102).id);
			Assert.Null(Cell(5, 2).GetChip());
		}

		[Fact]
		public void ALongPressOpensTheCellPanelWhoseInputsEditTheTiles()
		{
			Editor(Paint("Bomb1", "Cell_3_2"));

			Assert.Contains("[CellInfo] Birth:off Cell_3_2 bombPower=1 <CloseInfo>", Run("longpress 3 2"));
			Run("set bombPower 2", "click Birth", "click CloseInfo");

			Assert.Equal("2", Cell(3, 2).GetChip().attributes[0].attValue);
			Assert.True(Cell(3, 2).isCellBirth);
			// With the tile panel opened after closing the cell panel, the last long press leaves
			// no cell panel on screen.
			Assert.DoesNotContain("[CellInfo]", Run("longpress 4 2", "click CloseInfo", "click ChooseTile", "longpress 4 2"));
		}

		[Fact]
		public void ARightClickDisablesTheSelectedCellOrClosesTheTilePanel()
		{
			Editor(Paint("Fruit1", "Cell_2_2"));
			Assert.Contains("[Tiles]", Run("click ChooseTile"));

			// With the tile panel open, right-click only closes it and the cell stays active; with
			// a cell selected, it switches the cell off and removes its chip.
			Assert.DoesNotContain("[Tiles]", Run("rightclick"));
			Assert.True(Cell(2, 2).isCellActive);
			Run("click Cell_2_2", "rightclick");
			Assert.False(Cell(2, 2).isCellActive);
			Assert.Null(Cell(2, 2).GetChip());
		}

		[Fact]
		public void ASavedLevelHoldsTheGridGoalsAndChancesAndLoadsBackTheSame()
		{
			Editor(Paint("Star2", "Cell_3_8"));
			Run(Paint("Ice", "Cell_3_8"));
			Run("click ClearSelection", "click Cell_10_0", "rightclick", "click AddJam", "set Jam/total 9", "click Jam/Active", "set Chance1 50", "set Chance10 20", "set LevelNum 7", "click Save");

			XElement level = XDocument.Load(LevelFile("st7.xml")).Root.Element("Level");
			Assert.Equal("<Jam total=\"9\" />", level.Element("Jam").ToString());
			// Only the nonzero chances 1 and 10 are written. The first Row is y = 8, so its fourth
			// Clmn is the star painted at Cell_3_8; the last Clmn of the last Row is the
			// switched-off Cell_10_0.
			Assert.Equal("<Fruits><fruit color=\"1\" chance=\"50\" /><fruit color=\"10\" chance=\"20\" /></Fruits>", level.Element("Fruits").ToString(SaveOptions.DisableFormatting));
			Assert.Equal("<Clmn cell=\"true\" fruit=\"2\" star=\"true\" ice=\"1\" />", level.Elements("Row").First().Elements().ElementAt(3).ToString());
			Assert.Equal("<Clmn />", level.Elements("Row").Last().Elements().Last().ToString());

			// Chance1 is zeroed first, so the 50 read back later can only come from the file.
			Run("click ClearField", "set Chance1 0", "click Load");

			Assert.Equal(42, Cell(3, 8).GetChip().id);
			Assert.Equal("2", Cell(3, 8).GetChip().attributes[0].attValue);
			Assert.NotNull(Cell(3, 8).GetChip().GetAbilityById(102));
			Assert.False(Cell(10, 0).isCellActive);
			Assert.Contains("Jam{Active:on total=9", Run("frames 1"));
			Assert.Contains("Chance1=50 Chance2=0 Chance3=0 Chance4=0 Chance5=0 Chance10=20", Run("frames 1"));
		}

		[Fact]
		public void AChanceThatIsNotANumberSavesNoFile()
		{
			List<string> log = new List<string>();
			// "many" cannot be parsed as a chance; the FormatException reaches the log on save and
			// st3.xml is never written.
			Editor("set LevelNum 3", "set Chance2 many");
			Debug.OnLog += log.Add;
			try
			{
				Run("click Save");
			}
			finally
			{
				Debug.OnLog -= log.Add;
			}

			Assert.Contains(log, l => l.Contains("FormatException"));
			Assert.False(File.Exists(LevelFile("st3.xml")));
		}

		[Fact]
		public void AFileSmallerThanTheGridIsCentredAndTheRestSwitchedOff()
		{
			// The file is 3 columns by 2 rows; it lands on columns 4 to 6 and rows 7 and 8, its
			// first row on y = 8, so the empty middle Clmn of the second row leaves (5, 7) off.
			Load("<Row><Clmn cell=\"true\" birth=\"true\"/><Clmn cell=\"true\" fruit=\"4\"/><Clmn cell=\"true\"/></Row><Row><Clmn cell=\"true\"/><Clmn/><Clmn cell=\"true\"/></Row>");

			for (int y = 0; y < 9; y++)
				for (int x = 0; x < 11; x++)
					Assert.Equal(y >= 7 && x >= 4 && x <= 6 && !(x == 5 && y == 7), Cell(x, y).isCellActive);
			Assert.True(Cell(4, 8).isCellBirth);
			Assert.Equal(4, Cell(5, 8).GetChip().id);
			Assert.Contains("Goal1{Active:on color=2 count=7", Run("frames 1"));
		}

		[Fact]
		public void AColourBlockKeepsItsLayersAndAnUnknownTileIsReported()
		{
			// blockCol and block become the two attributes of one ColorBlockChip, with no
			// abilities on chip or cell; the lizardCol tile has no original, so its cell stays
			// empty and a log line reports it.
			List<string> log = Load("<Row><Clmn cell=\"true\" blockCol=\"1\" block=\"2\"/><Clmn cell=\"true\" lizardCol=\"9\"/></Row>");

			BaseChip block = Cell(4, 8).GetChip();
			Assert.IsType<ColorBlockChip>(block);
			Assert.Equal(new[] { "1", "2" }, block.attributes.Select(a => a.attValue));
			Assert.Empty(block.abilities);
			Assert.Empty(Cell(4, 8).abilities);
			Assert.Null(Cell(5, 8).GetChip());
			Assert.Contains(log, l => l.Contains("Не найден оригинал для тайла с id 89"));
		}

		[Fact]
		public void ALevelSavedInTheEditorPlaysInTheGame()
		{
			Editor(Paint("Fruit2", "Cell_5_4"));
			// Chances 0 to 3 go to 100 and Cell_0_0 is switched off; st001.xml is then copied into
			// match3_levels under the bundles root that StartLevel reads.
			Run("click ClearSelection", "click Cell_0_0", "rightclick", "click AddGoal1", "set Goal1/count 10", "set Chance0 100", "set Chance1 100", "set Chance2 100", "set Chance3 100", "set LevelNum 001", "click Save");
			string bundles = Path.Combine(Application.persistentDataPath, "bundles");
			Directory.CreateDirectory(Path.Combine(bundles, "match3_levels"));
			File.Copy(LevelFile("st001.xml"), Path.Combine(bundles, "match3_levels", "st001.xml"));
			Host.Reset();
			Wiring.Reset();
			_scene.BuildGame();

			string screen = StartLevel(bundles);

			Assert.Contains("levelText: 1 | movesText: 12", screen);
			// The game gets the editor's full 11 by 9 field, colour 2 at (5, 4) and no slot where
			// the cell was switched off.
			Assert.Equal((11, 9), (FieldAssistant.Instance.field.width, FieldAssistant.Instance.field.height));
			Assert.Equal(2, Chip(5, 4));
			Assert.Null(FieldAssistant.Instance.GetSlot(0, 0));
		}
	}
}
