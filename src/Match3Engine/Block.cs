/*
 * Puts a multi-level blocker on a slot, registered in the FieldAssistant cache from Awake until
 * OnDestroy. Matches, explosions, near matches and clears call TryCrush. Unless forced, TryCrush
 * lowers the level at most once per session event count and swaps the sprite. At zero it reshades
 * gravity, removes itself from its root and destroys the object. While focused, it finishes and
 * hides the renderers of the chip in its slot; unfocusing plays that chip's Idle animation and
 * shows them again.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Block : Match3Engine.Core.Ability.Ability
    {
        public Sprite[] sprites;
        /// <summary>
        /// Event count of the last Initialize or crush. An equal current count means the block was
        /// already hit during this event.
        /// </summary>
        private int _birth;
        private int _level = 1;


        private void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            if (!FieldAssistant.HasInstance)
                return;
            FieldAssistant.Instance.RemoveCachedItem(this);
        }

        /// <summary>
        /// The level must lie between 1 and sprites.Length because the sprite index is level - 1.
        /// Level 2 shows sprites[1].
        /// </summary>
        public void Initialize(int level)
        {
            _level = level;
            _birth = SessionAssistant.Instance.EventCount;
            artRoot.SetFirstRenderer(sprites[_level - 1]);
        }

        /// <summary>
        /// Example: initialized at event 5, a hit at event 5 is ignored. At event 6 the level drops
        /// from 2 to 1 and shows sprites[0], and a second hit at event 6 is ignored.
        /// </summary>
        public void TryCrush(bool force = false)
        {
            if (!force)
                if (_birth == SessionAssistant.Instance.EventCount)
                    return;

            _birth = SessionAssistant.Instance.EventCount;

            PoolManager.Instance.BlockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
            --_level;

            if (_level == 0)
            {
                // Gravity is reshaded before the ability is removed and the object destroyed.
                SlotGravity.Reshading();
                GetRoot().RemoveAbility<Block>(this);
                Destroy(gameObject);
            }
            else
            {
                PlayAnimation("Destroy");
                artRoot.SetFirstRenderer(sprites[_level - 1]);
            }
        }

        public override void OnFocused()
        {
            var currentSlot = GetSlot();
            if (currentSlot)
            {
                var chip = currentSlot.GetChip();

                if (chip && chip.artRootComponent)
                {
                    // The chip's running animation is finished first, so it is not left mid-motion
                    // while its renderers are hidden.
                    chip.ForceFinishAnimation();

                    foreach (var rend in chip.artRootComponent.GetRenders())
                    {
                        rend.gameObject.SetActive(false);
                    }
                }
            }
        }

        public override void OnUnfocused()
        {
            var currentSlot = GetSlot();
            if (currentSlot)
            {
                var chip = currentSlot.GetChip();

                if (chip && chip.artRootComponent)
                {
                    chip.PlayAnimation("Idle");

                    foreach (var rend in chip.artRootComponent.GetRenders())
                    {
                        rend.gameObject.SetActive(true);
                    }
                }
            }
        }

        public override int GetLayer()
        {
            return 0;
        }

        public override void SetLayer(int layer)
        {
            ;
        }

        /// <summary>
        /// Reports false after crushing, whereas OnExplode and OnMatchNear report true.
        /// </summary>
        public override bool OnMatch()
        {
            TryCrush();
            return false;
        }

        public override bool OnExplode()
        {
            TryCrush();
            return true;
        }

        public override bool OnMatchNear(int nearId)
        {
            AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
            TryCrush();
            return true;
        }

        public override void OnPressDown(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
        }

        public override void OnPressUp(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
        }

        public override void OnClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }

        public override void OnSwap(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Side swapSide)
        {
            visitor.OnSwap(this, swapSide);
        }

        public override void OnMove(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Vector3 position, Side side)
        {
        }

        public override bool OnClear()
        {
            // Level 1 plus a forced crush removes the block in one step, even in the event it was
            // created.
            _level = 1;
            TryCrush(true);
            return true;
        }
    }
}
