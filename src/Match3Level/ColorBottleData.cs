/*
 * XML settings for one colour bottle: position, capacity, colour id list and goal priority.
 */
using System;
using System.Xml.Serialization;

// Color bottle level settings
namespace Match3Level
{
	[Serializable]
	public class ColorBottleData
	{
		[XmlAttribute("x")]
		public int xPos;
		[XmlAttribute("y")]
		public int yPos;
		[XmlAttribute("capacity")]
		public int capacity;
		[XmlElement("colorEnumeration")]
		public int[] colorEnumeration;
		[XmlAttribute("gPriority")]
		public int goalPriority;

	}//EndOfclass
}//EndOfnamespace
