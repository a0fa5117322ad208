using System;
using UnityEngine;
using UnityEngine.UI;

namespace M3Creator
{
    /// <summary>
    /// One goal entry of the GoalPanel: the XML element it writes, its attributes (each edited by the
    /// input of the same index) and the toggle that marks it active.
    /// </summary>
    public class Goal : MonoBehaviour
    {
        public string elementName;
        public XmlAddAttribute[] attributes = new XmlAddAttribute[0];
        public bool isActive;

        [SerializeField]
        private Toggle _toggle;
        [SerializeField]
        private InputField[] _inputs = new InputField[0];

        private void Awake()
        {
            _toggle.onValueChanged.AddListener(x => isActive = x);
            for (int i = 0; i < _inputs.Length; i++)
            {
                int index = i;
                _inputs[i].onValueChanged.AddListener(x => attributes[index].attValue = x);
            }
        }

        /// <summary>
        /// A name the goal does not have is ignored.
        /// </summary>
        public void SetValueToAtt(string attName, string value)
        {
            int index = Array.FindIndex(attributes, x => x.attName == attName);
            if (index < 0)
            {
                return;
            }
            attributes[index].attValue = value;
            if (index < _inputs.Length)
            {
                _inputs[index].SetTextWithoutNotify(value);
            }
        }

        public void PressTog(bool isOn)
        {
            _toggle.SetIsOnWithoutNotify(isOn);
            isActive = isOn;
        }
    }
}
