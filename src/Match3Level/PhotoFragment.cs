/*
 * XML settings for a photo fragment goal: photo id, offsets, grid size on each axis and goal
 * priority, all read from attributes.
 */
using System;
using Match3Engine;
using System.Xml.Serialization;

namespace Match3Level
{
	[Serializable]
	public class PhotoFragment
	{
		[XmlAttribute("photo")]
		public string photoId;
		[XmlAttribute("offsetX")]
		public int offsetX;
		[XmlAttribute("offsetY")]
		public int offsetY;
		[XmlAttribute("gridSizeX")]
		public int gridSizeX;
		[XmlAttribute("gridSizeY")]
		public int gridSizeY;
		[XmlAttribute("gPriority")]
		public int goalPriority;

	}//EndOfclass
}//EndOfnamespace
