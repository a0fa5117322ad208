/*
 * Lizard is a goal chip that is collected when it is matched, exploded or cleared, but not by
 * nearby matches. Its onHide hook delegates to the session's LizardMiniLogic, and MoveToSlot lets
 * it trade places with the chip in the slot above. On collection, the chip chooses a pool for its
 * flying collect object based on its id. It is destroyed only if the collect logic accepts it.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Lizard : Chip
    {
        protected override void Awake()
        {
            base.Awake();
            // Hiding the chip is routed through OnHideChip so the lizard mini logic handles it and
            // reports the hide as handled.
            onHide = OnHideChip;

            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.CacheItem(this);
        }

        protected override void DestroyChip()
        {
            matching = false;
            collapseToPowerup = false;

            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.RemoveCachedItem(this);

            base.DestroyChip();
        }

        /// <summary>
        /// Swaps with the chip in topSlot: that chip moves into the lizard's current slot and the
        /// lizard moves into topSlot. Returns 0.5 when a swap happened, and 0 when topSlot is
        /// empty, in which case both slots are left unchanged.
        /// </summary>
        public float MoveToSlot(Slot topSlot)
        {
            var top = topSlot.GetChip();
            if (top)
            {
                parentSlot.SetChip(top);
                topSlot.SetChip(this);

                return 0.5f;
            }
            
            return 0;
        }

        private bool OnHideChip()
        {
            SessionAssistant.logic.GetMiniLogic<LizardMiniLogic>().HideLizard(this);
            return true;
        }

        private void TryCrush()
        {
            destroing = true;
            matching = true;

            // The pool index is the chip id, except id 10, which maps to the last pool in
            // CollectLizard_Pools.
            var poolIndex = id;
            if (poolIndex == 10)
                poolIndex = PoolManager.Instance.CollectLizard_Pools.Count - 1;

            var colLogic = SessionAssistant.logic;
            var colItem = new CollectItemData()
            {
                id = 15,
                item = _tr,
                bornPos = _tr.position,
                objGenerator = () => PoolManager.Instance.CollectLizard_Pools[poolIndex].GetObject().Spawn(null, Vector3.down * 100f).gameObject
            };
            // On rejection only matching is reset; destroing stays true and the lizard remains on
            // the board.
            if (colLogic.Collect(colItem))
            {
                AudioAssistant.Instance.Shot(AudioFXData.MoveClipName);
                DestroyChip();
            }
            else
            {
                Debug.Log("<color=red>Error - Not Collect Lizard!</color>");
                matching = false;
            }
        }

        #region Reactions

        protected override bool DoMatch()
        {
            TryCrush();
            return true;
        }

        protected override bool DoExplode()
        {
            TryCrush();
            return true;
        }

        protected override bool DoMatchNear(int nearId)
        {
            // Nearby matches leave the lizard untouched.
            return false;
        }

        protected override bool DoClear()
        {
            TryCrush();
            return true;
        }

        #endregion Reactions
    }
}
