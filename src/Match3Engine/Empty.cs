/*
 * A placeholder Chip that joins FieldAssistant's item cache when created and leaves it when
 * destroyed, checking HasInstance first. It returns false from both DoMatch and DoExplode.
 */
using UnityEngine;

namespace Match3Engine {
    public class Empty : Chip {
        protected override void Awake()
        {
            base.Awake();
			if(FieldAssistant.HasInstance)
				FieldAssistant.Instance.CacheItem(this);
        }

        protected override void DestroyChip()
        {
			if(FieldAssistant.HasInstance)
				FieldAssistant.Instance.RemoveCachedItem(this);
            base.DestroyChip();
        }

        protected override bool DoExplode() { return false; }
        protected override bool DoMatch() { return false; }
    }
}
