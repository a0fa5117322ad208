using System;
using System.Xml.Serialization;

namespace Match3Level
{
	/// <summary>
	/// One "Row" of the level, its cells as "Clmn" children from left to right.
	/// </summary>
	[Serializable]
	public class LineData
	{
		[XmlElement("Clmn")]
		public CellData[] cells;

		public int Count { get { return cells.Length; } }

	}//EndOfclass
}//EndOfnamespace
