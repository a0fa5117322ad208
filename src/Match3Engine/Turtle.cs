/*
 * A chip that walks one slot in its facing direction when a match of its current shell color
 * happens next to it or when it is cleared, clearing what was in that slot and stepping its shell
 * to the next color. The target slot keeps waitChip set while the move tween runs and is released
 * once the turtle lands. When the step ends at a wall, at the field's edge, or before a water
 * slot, the turtle collects itself and is destroyed. It registers with FieldAssistant on Awake and
 * unregisters on destruction when an instance exists.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;


namespace Match3Engine
{
    public class Turtle : Chip
    {
        public float moveSpeed;
        public Side moveSide;
        public bool random;
        public SpriteRenderer ShellSpriteRenderer;
        public Sprite[] colors;
        public int[] colorsID;
        public SpriteRenderer body;
        public int colorIndex;

        /// <summary>
        /// The shell is drawn from colors indexed by the color id at colorIndex, so colorIndex must
        /// already be valid for the passed ids. A left-facing turtle is turned 180 degrees about
        /// the up axis and its body sprite flipped.
        /// </summary>
        public void Initialize(bool moveRight, int[] colorsID)
        {
            ShellSpriteRenderer.sprite = colors[colorsID[colorIndex]];
            this.colorsID = colorsID;
            moveSide = Side.Right;
            if (!moveRight)
            {
                _tr.Rotate(Vector3.up, 180f);
                body.flipX = true;
                moveSide = Side.Left;
            }
            PlayAnimation("Idle");
        }

        protected override void Awake()
        {
            base.Awake();

            if (FieldAssistant.HasInstance)
            {
                FieldAssistant.Instance.CacheItem(this);
            }
        }

        protected override void DestroyChip()
        {
            CollectLevelLogic logic = SessionAssistant.logic;
            logic.Collect(new CollectItemData()
            {
                id = id,
                item = _tr,
                bornPos = _tr.position,
                simple = true
            });

            if (FieldAssistant.HasInstance)
            {
                FieldAssistant.Instance.RemoveCachedItem(this);
            }

            base.DestroyChip();
        }

        private void PlayAnimation()
        {
            PlayAnimation("Hide");
            PlayAnimation("Idle", true);
        }

        /// <summary>
        /// Returns false when the turtle has no slot or no slot lies in its facing direction.
        /// needDestroy is true when the target has a wall on its far side, has no neighbour beyond,
        /// or that neighbour holds Water, making this the last step. A Rainbow in the target delays
        /// the move until its OnRainbowDestroy callback fires.
        /// </summary>
        public bool TryCrush(bool dontDeleteContent = false)
        {
            if (parentSlot == null)
                return false;

            if (parentSlot.waitChip)
            {
                parentSlot.waitChip = false;
            }

            Slot nextSlot = parentSlot[moveSide];
            if (nextSlot == null)
                return false;

            var needDestroy = nextSlot.GetWall(moveSide) || nextSlot[moveSide] == null || nextSlot[moveSide].GetAbility<Water>();

            if (nextSlot.GetChip<Rainbow>())
            {
                nextSlot.GetChip<Rainbow>().OnRainbowDestroy = () =>
                    {
                        MoveToNextSlot(nextSlot, needDestroy);
                    };
                DeleteSlotCotent(nextSlot);
                return true;
            }
            if (!dontDeleteContent)
            {
                DeleteSlotCotent(nextSlot);
            }

            MoveToNextSlot(nextSlot, needDestroy);

            return true;
        }

        /// <summary>
        /// On completion the tween clears any chip that reached the target meanwhile, takes the
        /// slot, resets impulse, reshades gravity and advances the color before the optional
        /// destruction; waitChip is released last.
        /// </summary>
        public void MoveToNextSlot(Slot nextSlot, bool needDestroy)
        {
            nextSlot.waitChip = true;
            if (parentSlot != null)
            {
                parentSlot.SetChip(null);
            }

            StopAnimation();
            PlayAnimation("Move");

            _tr.DOMove(nextSlot.transform.position, moveSpeed).OnComplete(() =>
                {
                    AudioAssistant.Instance.Shot(AudioFXData.MoveClipName);
                    if (nextSlot.GetChip())
                    {
                        nextSlot.GetChip().OnClear();
                    }
                    nextSlot.SetChip(this);
                    ResetImpulse();
                    SlotGravity.Reshading();
                    NextColor();
                    PlayAnimation("Idle");
                    if (needDestroy)
                    {
                        DestroyChip();
                    }
                    nextSlot.waitChip = false;
                });
        }

        /// <summary>
        /// Sequential mode wraps around: with three ids, index 2 becomes 0.
        /// </summary>
        private void NextColor()
        {
            if (random)
            {
                colorIndex = Random.Range(0, colorsID.Length);
            }
            else
            {
                colorIndex++;
                if (colorIndex >= colorsID.Length)
                {
                    colorIndex = 0;
                }
            }
            ShellSpriteRenderer.sprite = colors[colorsID[colorIndex]];
        }

        /// <summary>
        /// Slots on a Transporter or holding an Empty chip are left untouched. Clearing content
        /// counts as the first move if none has been made.
        /// </summary>
        private void DeleteSlotCotent(Slot slot)
        {
            var chip = slot.GetChip();
            if (slot.GetSubstrate<Transporter>() || chip is Empty)
            {
                return;
            }
            if (chip)
            {
                chip.OnClear();
            }
            slot.OnClear();

            if (!SessionAssistant.logic.IsFirstMoveMaked)
                SessionAssistant.logic.ProcessFirstMove();
        }

        public override int GetLayer()
        {
            return 0;
        }

        public override void SetLayer(int layer)
        {
        }

        protected override bool DoMatch()
        {
            return false;
        }

        /// <summary>
        /// Plays Hide then queues Idle, so an explosion only animates the turtle and does not
        /// remove it.
        /// </summary>
        protected override bool DoExplode()
        {
            PlayAnimation();
            return true;
        }

        /// <summary>
        /// Reacts only when the nearby match's id equals the current shell color id.
        /// </summary>
        protected override bool DoMatchNear(int nearId)
        {
            if (nearId == colorsID[colorIndex])
            {
                AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
                return TryCrush(false);
            }
            return false;
        }

        /// <summary>
        /// Moves without deleting the target slot's content first.
        /// </summary>
        protected override bool DoClear()
        {
            return TryCrush(true);
        }

        protected override void DoClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }
    }
}
