using System;
using System.Xml.Serialization;

namespace Match3Level
{
	/// <summary>
	/// A goal element (Goal1, StarGoal1, SnailGoal...): what to collect and how many.
	/// </summary>
	[Serializable]
	public class Goal
	{
		[XmlAttribute("color")]
		public int colorId;
		[XmlAttribute("count")]
		public int count;
		[XmlAttribute("chance")]
		public int chance;
		[XmlAttribute("maxOnField")]
		public int maxOnField;
		[XmlAttribute("gPriority")]
		public int goalPriority;

	}//EndOfclass
}//EndOfnamespace
