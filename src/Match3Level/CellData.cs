/*
 * Maps one cell's attributes onto public fields for XmlSerializer: each field is filled from the
 * attribute named in its XmlAttribute, and a field whose attribute is absent keeps its
 * initializer, or 0, false or null when it has none.
 */
using System;
using System.Xml.Serialization;

namespace Match3Level
{
	/// <summary>
	/// One "Clmn" element of a level row; every value is an attribute, named as M3Creator writes it.
	/// Colour values that FieldAssistant tests with ">= 0" default to -1 (absent); a snail's movingSpeed to 1, as the editor writes it.
	/// </summary>
	[Serializable]
	public class CellData
	{
		/// <summary>
		/// The attribute strings define the file format: a field can be renamed freely, but
		/// changing a string means existing files no longer fill that field.
		/// </summary>
		[XmlAttribute("cell")]
		public bool exists;
		[XmlAttribute("birth")]
		public bool birth;
		[XmlAttribute("fruit")]
		public int fruit = -1;
		[XmlAttribute("star")]
		public bool star;
		[XmlAttribute("artSkinId")]
		public int artSkinId;
		[XmlAttribute("bombPower")]
		public int bombPower;
		/// <summary>
		/// Read from "addMove"; MechanicsCollector reports a value above zero as "cap".
		/// </summary>
		[XmlAttribute("addMove")]
		public int countFreeMoves;
		[XmlAttribute("turtle")]
		public bool turtle;
		[XmlAttribute("moveRight")]
		public bool moveRight;
		[XmlAttribute("colors")]
		public string colors;
		[XmlAttribute("ladyBug")]
		public int ladyBug;
		[XmlAttribute("mud")]
		public int mud;
		[XmlAttribute("block")]
		public int block;
		/// <summary>
		/// MechanicsCollector treats a value of 0 or more as a coloured block, so a plain block
		/// must keep the -1 default.
		/// </summary>
		[XmlAttribute("blockCol")]
		public int blockColor = -1;
		[XmlAttribute("gardenBox")]
		public int gardenBox;
		[XmlAttribute("fruitBox")]
		public bool isFruitBox;
		[XmlAttribute("lizardCol")]
		public int lizardColor = -1;
		[XmlAttribute("lizardStartCol")]
		public int lizardStartColor = -1;
		[XmlAttribute("lizardBirth")]
		public bool lizardBirth;
		[XmlAttribute("lizardExtBirth")]
		public bool lizardExtBirth;
		[XmlAttribute("cBId")]
		public string cbId;
		[XmlAttribute("cBCapacity")]
		public int cBCapacity;
		[XmlAttribute("umb")]
		public int umbrella;
		[XmlAttribute("umbC")]
		public string umbrellaColors;
		/// <summary>
		/// Read from "rope"; MechanicsCollector reports a value above zero as "lock".
		/// </summary>
		[XmlAttribute("rope")]
		public int locks;
		[XmlAttribute("ice")]
		public int ice;
		[XmlAttribute("rock")]
		public int rock;
		[XmlAttribute("soil")]
		public int soil;
		[XmlAttribute("yogurt")]
		public int yogurt;
		[XmlAttribute("snail")]
		public bool snail;
		[XmlAttribute("afterIdleDelay")]
		public int afterIdleDelay;
		[XmlAttribute("afterLockingDelay")]
		public int afterLockingDelay;
		[XmlAttribute("afterMovingDelay")]
		public int afterMovingDelay;
		[XmlAttribute("sleepMoves")]
		public int sleepMoves;
		/// <summary>
		/// XmlSerializer parses a float attribute in invariant form, with "." as the decimal mark
		/// whatever the device culture.
		/// </summary>
		[XmlAttribute("movingSpeed")]
		public float movingSpeed = 1;
		[XmlAttribute("water")]
		public bool water;
		[XmlAttribute("whole")]
		public bool whole;
		/// <summary>
		/// Any nonzero value, negative included, is reported as "portal".
		/// </summary>
		[XmlAttribute("rabbitHole")]
		public int rabbitHole;
		[XmlAttribute("streamNum")]
		public int streamNum;
		[XmlAttribute("streamLen")]
		public int streamLenght;
		[XmlAttribute("streamSide")]
		public int streamSide;
		/// <summary>
		/// Only this flag, not the stream number, length or side, makes the cell count as a
		/// "transporter".
		/// </summary>
		[XmlAttribute("streamCel")]
		public bool streamCel;
		[XmlAttribute("leaf")]
		public int leaf;
		/// <summary>
		/// Setting any of the four border flags marks the cell as having a "wall".
		/// </summary>
		[XmlAttribute("borderR")]
		public bool borderRight;
		[XmlAttribute("borderL")]
		public bool borderLeft;
		[XmlAttribute("borderU")]
		public bool borderUp;
		[XmlAttribute("borderD")]
		public bool borderDown;
		[XmlAttribute("collector")]
		public bool isColletor;
		[XmlAttribute("animalId")]
		public int animalId;
		[XmlAttribute("animalTarget")]
		public bool animalTarget;
		[XmlAttribute("animalRoadId")]
		public int animalRoadId;
		[XmlAttribute("subId")]
		public int subId;
		[XmlAttribute("cornColor")]
		public int cornColor = -1;
		[XmlAttribute("easterGrass")]
		public int easterGrass;

	}//EndOfclass
}//EndOfnamespace
