/*
 * For each direction in Utils.DirMap, records on the bordered tile whether the neighbouring cell
 * of this slot has no slot, then asks the tile to update its state. Initialize must run after
 * Awake has fetched the tile and after the field's slots exist.
 */
using UnityEngine;

namespace Match3Engine
{
    public class FieldBorder : MonoBehaviour
    {
        public Slot slot;

        private BorderedTile _tile;

        private void Awake()
        {
            _tile = GetComponent<BorderedTile>();
        }

        private void OnDestroy()
        {
        }

        public void Initialize()
        {
            DetectBorders();
        }

        private void DetectBorders()
        {
            if (!slot)
                return;

            foreach (var entry in Utils.DirMap)
            {
                var offset = entry.Value;
                // True means GetSlot found nothing at that offset, so the tile is on an edge of
                // the field in that direction.
                _tile.Env[entry.Key] = !FieldAssistant.Instance.GetSlot(slot.x + offset[0], slot.y + offset[1]);
            }

            _tile.UpdateState(true);
        }
    }
}
