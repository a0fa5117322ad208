using System;

namespace M3Creator
{
    /// <summary>
    /// One attribute a tile or a goal writes into the level XML: its name there and its value as text.
    /// </summary>
    [Serializable]
    public class XmlAddAttribute
    {
        public string attName;
        public string attValue;
    }
}
