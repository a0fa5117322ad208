/*
 * Ground is a board tile chip with a lock counter that is worn down by nearby matches, explosions
 * and clears, at most once per session event. Initialize records the current event and sets the
 * counter. Each accepted TryCrush lowers the counter and updates the lock overlay. When the
 * counter reaches zero, the tile is handed to the session's collect logic and destroyed after its
 * animation. Separately, Update watches the session's change counter and recomputes which sides
 * border non-ground neighbours so the BorderedTile can redraw its edges.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class Ground : Chip
    {
        [SerializeField]
        private BorderedTile _tile;
        [SerializeField]
        private SpriteRenderer _sr;
        [SerializeField]
        private SpriteRenderer _topSr;
        /// <summary>
        /// EventCount at creation or at the last accepted crush; TryCrush refuses a second hit
        /// within the same event.
        /// </summary>
        private int _birth;
        public Sprite[] locksSprites;
        public Sprite[] jewelsSprites;
        public int lockPower = 0;
        /// <summary>
        /// Last seen value of the session's changes counter; borders are recomputed only when the
        /// counter differs from this value.
        /// </summary>
        private int _prevChangesId;

        protected override void Awake()
        {
            base.Awake();

            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.CacheItem(this);
        }

        protected override void DestroyChip()
        {
            matching = false;

            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.RemoveCachedItem(this);

            base.DestroyChip();
        }

        protected override void Update()
        {
            base.Update();

            // Comparing and storing the counter means borders are recomputed once per change
            // rather than every frame.
            if (_prevChangesId != SessionAssistant.Instance.changes)
            {
                _prevChangesId = SessionAssistant.Instance.changes;
                UpdateBorders();
            }
        }

        public void Initialize(int power)
        {
            _birth = SessionAssistant.Instance.EventCount;

            // A negative power is stored as 0, and TryCrush rejects any tile whose lockPower is 0.
            lockPower = Mathf.Max(0, power);
            SetLockPower(power);
            UpdateBorders();
        }

        public void SetLockPower(int power)
        {
            // The overlay follows the lockPower field: with lockPower 3 it shows locksSprites[2];
            // at 1 or 0 it is hidden.
            if (lockPower > 1)
            {
                _topSr.sprite = locksSprites[lockPower - 1];
                _topSr.gameObject.SetActive(true);
            }
            else
                _topSr.gameObject.SetActive(false);
        }

        public bool TryCrush()
        {
            // A hit is rejected in the same event as creation or the previous hit, so one cascade
            // step removes at most one lock level.
            if (_birth == SessionAssistant.Instance.EventCount ||
                lockPower <= 0)
                return false;

            _birth = SessionAssistant.Instance.EventCount;
            lockPower--;

            // Example: lockPower 2 drops to 1 on the first accepted hit, which hides the overlay
            // and spawns a crush effect; a hit in a later event drops it to 0 and collects the
            // tile.
            if (lockPower <= 0)
            {
                matching = true;

                var colLogic = SessionAssistant.logic;
                // The collect item uses a fixed id and a generator for the flying collect object,
                // which spawns a pooled coin far below the view.
                var colItem = new CollectItemData()
                {
                    id = 12,
                    item = _tr,
                    bornPos = _tr.position,
                    objGenerator = () => PoolManager.Instance.GroundCoin_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject
                };
                colLogic.Collect(colItem);

                // Destruction is deferred to a coroutine so the tile's Animation can finish first.
                StartCoroutine(DestroyChipNowRoutine());
            }
            else
            {
                SetLockPower(lockPower);

                PoolManager.Instance.SoilCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
            }

            return true;
        }

        private IEnumerator DestroyChipNowRoutine()
        {
            PoolManager.Instance.SoilCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
            var anim = GetComponent<Animation>();
            AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
            // matching is cleared before the wait, so the tile is not treated as matching while
            // its animation plays.
            matching = false;

            var wait_anim = new WaitWhile(() => anim.isPlaying);
            yield return wait_anim;

            DestroyChip();
        }

        /// <summary>
        /// A side is marked in Env when the neighbour slot is missing, or when it holds neither a
        /// Ground nor a chip with the Soil ability. Without a parent slot, nothing changes.
        /// </summary>
        private void UpdateBorders()
        {
            if (!parentSlot)
                return;

            foreach (var dp in Utils.DirMap)
            {
                var dir = dp.Value;
                var dirSlot = FieldAssistant.Instance.GetSlot(parentSlot.x + dir[0], parentSlot.y + dir[1]);
                _tile.Env[dp.Key] = !(dirSlot &&
                    (dirSlot.GetChip<Ground>() || (dirSlot.GetChip() && dirSlot.GetChip().GetAbility<Soil>())));
            }

            _tile.UpdateState();
        }

        #region OverrideMethods

        public override int GetLayer()
        {
            return 0;
        }

        public override void SetLayer(int layer)
        {
        }

        #region Reactions

        /// <summary>
        /// Ground never matches on its own; it reacts only to neighbouring matches, explosions and
        /// clears.
        /// </summary>
        protected override bool DoMatch()
        {
            return false;
        }

        protected override bool DoExplode()
        {
            TryCrush();
            return true;
        }

        protected override bool DoMatchNear(int nearId)
        {
            AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
            TryCrush();
            // Unlike DoExplode and DoClear, a nearby match reports false even when a lock was
            // removed.
            return false;
        }

        protected override bool DoClear()
        {
            TryCrush();
            return true;
        }

        protected override void DoClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }

        #endregion Reactions

        #endregion OverrideMethods
    }
}
