/*
 * Maps a level XML file, a root element holding one Level element, onto FieldData: grid rows,
 * fruit list and one optional element per goal or mechanic, left null when absent.
 */
using System;
using Match3Engine;

using System.Xml.Serialization;

namespace Match3Level
{
	[Serializable, XmlRoot("root")]
	public class LevelData
	{
        [XmlElement("Level")]
		public FieldData levelData;

    }//EndOfclass

	[Serializable]
	public class FieldData
	{
        /// <summary>
        /// With no XML attribute given, XmlSerializer reads LevelId and fixedTasks as child
        /// elements of the same name.
        /// </summary>
        public string LevelId;
        public Boolean fixedTasks;
        [XmlAttribute("complexity")]
		public int complexity;

		[XmlElement("Row")]
		public LineData[] lines;
		[XmlArray("Fruits"), XmlArrayItem("fruit")]
		public Fruits[] fruits;

		[XmlElement("Goal1")]
		public Goal goal1;
		[XmlElement("Goal2")]
		public Goal goal2;
		[XmlElement("Goal3")]
		public Goal goal3;
		[XmlElement("StarGoal1")]
		public Goal starGoal1;
		[XmlElement("StarGoal2")]
		public Goal starGoal2;
		[XmlElement("TurtleGoal")]
		public Goal turtleGoal;
		[XmlElement("SnailGoal")]
		public Goal snailGoal;
		[XmlElement("FruitsBasketGoal")]
		public Goal fruitsBasketGoal;
		[XmlElement("Nuts")]
		public Goal nuts;
		[XmlElement("Shovel")]
		public Goal shovel;
		[XmlElement("Jam")]
		public GoalJam jam;
		[XmlElement("LizardSettings")]
		public LizardSettings lizardSettings;
		[XmlElement("PhotoFragment")]
		public PhotoFragment photoFragment;
		[XmlArray("ColorBottleSettings"), XmlArrayItem("ColorBottle")]
		public ColorBottleData[] colorBottles;

        /// <summary>
        /// width is the Count of the first row, so at least one Row is required; height is the row
        /// count.
        /// </summary>
        public int width { get { return lines[0].Count; } }
		public int height { get { return lines.Length; } }
		public int chipCount { get { return fruits.Length; } }

		/// <summary>
		/// Indexes rows by y then cells by x, so (0, 0) is the first cell of the first Row element.
		/// </summary>
		public CellData GetCell(int x, int y)
		{
			return lines[y].cells[x];
		}
	}
}
