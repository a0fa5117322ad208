/*
 * Juice is a collectible chip that goes to the session's collect logic when its slot is cleared;
 * it is never matched or exploded directly. Its collect id defaults to its own id, and Initialize
 * can replace that id depending on the skin. CollectJuice destroys the chip only if the collect
 * logic accepts it. Destruction also removes the chip from the field cache and tells the session
 * logic that the movement id changed.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Juice : Chip
    {
        /// <summary>
        /// Id passed to the collect logic; it is set from id in Awake and may be overwritten by
        /// Initialize.
        /// </summary>
        private int _collectId;

        protected override void Awake()
        {
            base.Awake();

            PlayAnimation("FadeIn");

            _collectId = id;

            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.CacheItem(this);
        }

        public void Initialize(int skinId)
        {
            // Only skin 1 changes the collect id; any other skin keeps the chip's own id.
            if (skinId == 1)
                _collectId = 9;

            var artContainer = GetComponent<ChipArtSkins>();
            if (artContainer)
                artContainer.Initialize(skinId);
        }

        public void CollectJuice()
        {
            // Prevents a second collect while one is already in progress.
            if (destroing)
                return;

            matching = true;
            destroing = true;

            var colLogic = SessionAssistant.logic;
            var colItem = new CollectItemData()
            {
                id = _collectId,
                item = _tr,
                bornPos = _tr.position
            };
            // If the goal logic rejects the item the chip stays on the board and matching and
            // destroing are reset.
            if (colLogic.Collect(colItem))
            {
                DestroyChip();
            }
            else
                matching = destroing = false;
        }

        protected override void DestroyChip()
        {
            matching = false;
            AudioAssistant.Instance.Shot(AudioFXData.MoveClipName);

            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.RemoveCachedItem(this);

            // The session logic is notified only when a session instance exists.
            if (SessionAssistant.HasInstance)
                SessionAssistant.logic.MovementIDChanged();

            base.DestroyChip();
        }


        #region OverrideMethods

        #region Reactions

        protected override bool DoMatch()
        {
            return false;
        }

        protected override bool DoExplode()
        {
            return false;
        }

        protected override bool DoClear()
        {
            // A chip that carries any ability is not collected, and the clear is reported as not
            // handled.
            if (GetFirstAbility() != null)
                return false;

            CollectJuice();

            // True is returned even if the collect logic rejected the juice and it stays on the
            // board.
            return true;
        }

        protected override void DoClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }

        protected override void DoSwap(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Side swapSide)
        {
            // Swaps are ignored while the chip is moving.
            if (!move)
                visitor.OnSwap(this, swapSide);
        }

        #endregion Reactions

        #endregion OverrideMethods
    }
}
