/*
 * Checks that the XML level loader turns level data into FieldData in three ways: a level file
 * read into memory from the Resources/Levels folder beside the test assembly, one loader built on
 * a file path and asked to load twice, and an inline XML string whose cell attributes map onto
 * CellData fields.
 */
using System;
using System.IO;
using Match3Engine;
using Match3Level;
using Xunit;

namespace Game.Tests
{
	public class LevelFilesTests
	{
		static string LevelsFolder => Path.Combine(AppContext.BaseDirectory, "Resources", "Levels");

		static T Load<T>(string file)
		{
			// Reads the whole file into a MemoryStream so this path goes through the stream
			// constructor; the path constructor is covered by its own test.
			return new LevelLoaderXML(new MemoryStream(File.ReadAllBytes(Path.Combine(LevelsFolder, file)))).Load<T>();
		}

		[Fact]
		public void FirstLevelLoadsIntoFieldData()
		{
			FieldData fd = Load<LevelData>("st001.xml").levelData;

			Assert.Equal(6, fd.width);
			Assert.Equal(6, fd.height);
			CellData top = fd.GetCell(2, 0);
			Assert.True(top.exists);
			Assert.True(top.birth);
			Assert.False(fd.GetCell(2, 1).birth);
			Assert.Equal(-1, top.fruit);
			Assert.Equal(-1, top.blockColor);
			Assert.Equal(0, fd.goal1.colorId);
			Assert.Equal(10, fd.goal1.count);
			Assert.Null(fd.goal2);
			Assert.Equal(4, fd.chipCount);
			Assert.Equal(100, fd.fruits[3].probability);
		}

		[Fact]
		public void ALoaderOfALevelFileLoadsItAgain()
		{
			var loader = new LevelLoaderXML(Path.Combine(LevelsFolder, "st001.xml"));
			loader.Load<LevelData>();

			// The second Load on the same loader must still return the six-wide level, so loading
			// from a path does not use up its source.
			Assert.Equal(6, loader.Load<LevelData>().levelData.width);
		}

		[Fact]
		public void CellAttributesAsTheEditorWritesThem()
		{
			// The second, empty Clmn adds a cell that does not exist but still counts toward the
			// width of 2 asserted below.
			const string xml = "<root><Level><Row><Clmn cell=\"true\" fruit=\"3\" blockCol=\"2\" rope=\"1\" streamLen=\"4\" collector=\"true\"/><Clmn/></Row></Level></root>";
			FieldData fd = new LevelLoaderXML(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml))).Load<LevelData>().levelData;

			CellData cell = fd.GetCell(0, 0);
			Assert.Equal(3, cell.fruit);
			Assert.Equal(2, cell.blockColor);
			Assert.Equal(1, cell.locks);
			Assert.Equal(4, cell.streamLenght);
			Assert.True(cell.isColletor);
			Assert.False(fd.GetCell(1, 0).exists);
			Assert.Equal(2, fd.width);
		}
	}
}
