/*
 * A field item that holds a slot and colour data, registers itself in the FieldAssistant cache on
 * Awake and unregisters on destroy. Unregistering is skipped when the assistant no longer exists.
 */
using UnityEngine;

namespace Match3Engine
{
    public class LizardHole : MonoBehaviour
    {
        public Slot slot;

        public bool plus;

        public int color;

        public int firstColor = -1;

        private void Awake()
        {
            FieldAssistant.Instance.CacheItem<LizardHole>(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance)
            {
                FieldAssistant.Instance.RemoveCachedItem<LizardHole>(this);
            }
        }

        /// <summary>
        /// Reads whatever chip currently occupies the linked slot, so slot must be assigned before
        /// this is called.
        /// </summary>
        public Chip GetChip()
        {
            return slot.GetChip();
        }
    }
}
