using System;
using System.Xml.Linq;
using UnityEngine;

namespace M3Creator
{
    /// <summary>
    /// A tile of the editor (chip, ability or substrate). The id is the one LevelCreator's readers give
    /// its attributes, and the attributes are what the tile writes into its cell's Clmn element.
    /// </summary>
    public class BaseTile : MonoBehaviour
    {
        public int id;
        public XmlAddAttribute[] attributes = new XmlAddAttribute[0];

        /// <summary>
        /// An attribute with empty text is left out; a name already on the element takes the new value.
        /// </summary>
        public void AddAttributeToXML(XElement element, XmlAddAttribute att)
        {
            if (!string.IsNullOrEmpty(att.attValue))
            {
                element.SetAttributeValue(att.attName, att.attValue);
            }
        }

        /// <summary>
        /// An index of -1 (a name the tile does not have) changes nothing.
        /// </summary>
        public void OnAttributeValueChanged(int index, string value)
        {
            if (index >= 0 && index < attributes.Length)
            {
                attributes[index].attValue = value;
            }
        }

        public int GetAttributeIndexByName(string attName)
        {
            return Array.FindIndex(attributes, x => x.attName == attName);
        }

        /// <summary>
        /// A copy of the prototype under the parent, named as the prototype.
        /// </summary>
        internal static T Spawn<T>(T origin, Transform parent) where T : BaseTile
        {
            T tile = Instantiate(origin, parent);
            tile.name = origin.name;
            return tile;
        }
    }
}
