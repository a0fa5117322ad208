using System;
using System.Xml.Serialization;

namespace Match3Level
{
	/// <summary>
	/// A "fruit" entry under Fruits: the chip colour and its generation chance.
	/// </summary>
	[Serializable]
	public class Fruits
	{
		[XmlAttribute("color")]
		public int num;
		[XmlAttribute("chance")]
		public int probability;

	}//EndOfclass
}//EndOfnamespace
