/*
 * Adds water to a slot. Its match, explosion, near-match and clear callbacks all return false, and
 * its input callbacks do nothing. DetectBorders marks each side of the bordered tile as a border
 * when the neighbouring slot is missing or has no Water. When whole is set, TrySkipChip moves a
 * chip from the slot above straight into the empty slot below, skipping the water slot itself.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Water : Match3Engine.Core.Ability.Ability
    {
        public bool whole;
        /// <summary>
        /// TrySkipChip reads this field, while DetectBorders uses GetSlot. It must therefore be
        /// assigned before TrySkipChip is called.
        /// </summary>
        public Slot slot;

        BorderedTile _tile;

        void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
            _tile = GetComponent<BorderedTile>();
        }

        void OnDestroy()
        {
            if (!FieldAssistant.HasInstance)
                return;
            FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public void Initialize(bool whole)
        {
            this.whole = whole;
        }

        public void DetectBorders()
        {
            var self = GetSlot();
            if (!self) return;

            foreach (var env in Utils.DirMap)
            {
                var vector = env.Value;
                var other = FieldAssistant.Instance.GetSlot(self.x + vector[0], self.y + vector[1]);
                // Example: a neighbour that also has Water gives no border on that side. An edge
                // of the field or a dry slot gives a border.
                _tile.Env[env.Key] = !other || !other.GetAbility<Water>();
            }

            _tile.UpdateState();
        }

        public void TrySkipChip()
        {
            if (whole)
            {
                // Side neighbours come from the slot's indexer. If either one is missing, nothing
                // moves.
                var top = slot[Side.Top];
                var bottom = slot[Side.Bottom];
                if (top && bottom)
                {
                    var targetChip = top.GetChip();
                    if (targetChip)
                    {
                        var other = bottom.GetChip();
                        // The move happens only if the bottom slot is empty, the chip is not
                        // already moving, neither the chip nor the bottom slot locks gravity, and
                        // the bottom slot is not a birth point.
                        if (!other && !targetChip.move && !targetChip.LockGravity && !bottom.LockGravity &&
                            !bottom.hasBirthPoint)
                        {
                            bottom.SetChip(targetChip);
                        }
                    }
                }
            }
        }

        public override void OnFocused()
        {
            ;
        }

        public override void OnUnfocused()
        {
            ;
        }

        public override int GetLayer()
        {
            return 0;
        }

        public override void SetLayer(int layer)
        {
            ;
        }

        public override bool OnMatch()
        {
            return false;
        }

        public override bool OnExplode()
        {
            return false;
        }

        public override bool OnMatchNear(int nearId)
        {
            return false;
        }

        public override bool OnClear()
        {
            return false;
        }

        public override void OnPressDown(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            ;
        }

        public override void OnPressUp(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            ;
        }

        public override void OnClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            ;
        }

        public override void OnSwap(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Side swapSide)
        {
            ;
        }

        public override void OnMove(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Vector3 position,
            Side side)
        {
            ;
        }

        public override void OnHighlight(bool status)
        {
            ;
        }
    }
}
