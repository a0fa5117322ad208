/*
 * Each SetData call rebuilds the panel for one cell: it drops the old rows, then adds one input
 * per attribute in the order substrates, chip, the chip's abilities and the cell's abilities.
 * Every input and the birth toggle write straight back to the tile or cell they were made for.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace M3Creator
{
    /// <summary>
    /// Shows one cell: its name, whether chips are born in it, and an input for every attribute of
    /// its tiles (substrates, chip, the chip's abilities, the cell's abilities) that edits the tile.
    /// </summary>
    public class CellInfoPanel : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _title;
        [SerializeField]
        private Toggle _birthToggle;
        [SerializeField]
        private InputField _attributePrefab;
        [SerializeField]
        private Transform _content;

        private Cell _cell;

        private void Awake()
        {
            // _cell is read when the toggle fires, so SetData must run first; SetCellBirth keeps
            // an inactive cell from becoming a birth cell.
            _birthToggle.onValueChanged.AddListener(x => _cell.SetCellBirth(x));
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void SetData(Cell cell)
        {
            _cell = cell;
            _title.text = cell.name;
            // Set without notify, so showing a cell's value does not write it back through the
            // listener.
            _birthToggle.SetIsOnWithoutNotify(cell.isCellBirth);
            foreach (Transform row in _content)
            {
                Destroy(row.gameObject);
            }
            cell.substrates.ForEach(AddRows);
            if (cell.GetChip() != null)
            {
                AddRows(cell.GetChip());
                foreach (BaseAbility ability in cell.GetChip().abilities.Values)
                {
                    AddRows(ability);
                }
            }
            foreach (BaseAbility ability in cell.abilities.Values)
            {
                AddRows(ability);
            }
        }

        private void AddRows(BaseTile tile)
        {
            for (int i = 0; i < tile.attributes.Length; i++)
            {
                // A copy per pass: the lambda would otherwise capture the shared loop variable and
                // see attributes.Length, which OnAttributeValueChanged ignores.
                int index = i;
                InputField row = Instantiate(_attributePrefab, _content);
                row.name = tile.attributes[i].attName;
                row.text = tile.attributes[i].attValue;
                row.onValueChanged.AddListener(x => tile.OnAttributeValueChanged(index, x));
            }
        }
    }
}
