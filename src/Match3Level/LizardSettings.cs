using System;
using System.Xml.Serialization;

namespace Match3Level
{
	/// <summary>
	/// The "LizardSettings" element: how many lizards the level asks for.
	/// </summary>
	[Serializable]
	public class LizardSettings
	{
		[XmlAttribute("squidLevelTarget")]
		public int squidLevelTarget;
		[XmlAttribute("gPriority")]
		public int goalPriority;

	}//EndOfclass
}//EndOfnamespace
