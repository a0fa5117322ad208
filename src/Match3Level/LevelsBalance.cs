using System;
using System.Xml.Serialization;

namespace Match3Level
{
	/// <summary>
	/// The balance file Levels/Match3Levels: one "Level" entry a level id.
	/// </summary>
	[Serializable, XmlRoot("Levels")]
	public class LevelsBalance
	{
		[XmlElement("Level")]
		public LevelBalance[] levels;

		/// <summary>
		/// The entry whose id is the given one, or null when there is none.
		/// </summary>
		public LevelBalance GetLevelBalanceByLevelId(string id)
		{
			return levels == null ? null : Array.Find(levels, l => l.id == id);
		}
	}//EndOfclass

	[Serializable]
	public class LevelBalance
	{
		[XmlAttribute("id")]
		public string id;
		[XmlAttribute("steps")]
		public int steps;
		[XmlAttribute("time")]
		public int time;
		[XmlAttribute("capacity")]
		public int capacity;
		[XmlAttribute("coins")]
		public int coins;
		[XmlAttribute("version")]
		public int level_version;
		[XmlAttribute("date")]
		public int levelDate;

	}//EndOfclass
}//EndOfnamespace
