using System;
using System.Xml.Serialization;

namespace Match3Level
{
	/// <summary>
	/// The "Jam" goal: how much jam to spread, and how juice chips are generated.
	/// </summary>
	[Serializable]
	public class GoalJam
	{
		[XmlAttribute("total")]
		public int total;
		[XmlAttribute("artSkinId")]
		public int artSkinId;
		[XmlAttribute("chance")]
		public int chance;
		[XmlAttribute("maxOnField")]
		public int maxOnField;
		[XmlAttribute("gPriority")]
		public int goalPriority;

	}//EndOfclass
}//EndOfnamespace
