using UnityEngine;
using UnityEngine.UI;

namespace M3Creator
{
    /// <summary>
    /// The tile chooser: one item a prototype of PrefabManager. Choosing an item makes its tile the
    /// brush (M3CreatorController.TryAddTileToCell) and closes the panel.
    /// </summary>
    public class SelectionPanel : MonoBehaviour
    {
        [SerializeField]
        private Button _itemPrefab;
        [SerializeField]
        private Transform _content;

        private bool _filled;

        public void Open()
        {
            gameObject.SetActive(true);
            if (!_filled)
            {
                _filled = true;
                foreach (BaseTile origin in PrefabManager.Instance.prefs)
                {
                    BaseTile tile = origin;
                    Button item = Instantiate(_itemPrefab, _content);
                    item.name = tile.name;
                    item.onClick.AddListener(() => OnItemClick(tile));
                }
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The prototype with that id, or null.
        /// </summary>
        public BaseTile GetOriginById(int id)
        {
            return PrefabManager.Instance.prefs.Find(x => x.id == id);
        }

        private void OnItemClick(BaseTile origin)
        {
            M3CreatorController.Instance.TryAddTileToCell(origin);
            Close();
        }
    }
}
