/*
 * Adds an ice layer whose power, from 1 to MaxPower, picks the sprite. Each crush lowers power by
 * one at most once per session event count and never during the event the ice was created. At
 * zero, power removes the ability and destroys the object. Near matches crack it only when the
 * chip in its slot is a Nut, Cap or Shovel. The methods are virtual so subclasses can change power
 * handling.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Ice : Match3Engine.Core.Ability.Ability
    {
        public int power;
        public Sprite[] sprites;
        /// <summary>
        /// Set in Awake to the current event count, so the ice cannot be cracked in the event that
        /// spawned it.
        /// </summary>
        protected int _birth;

        /// <summary>
        /// One sprite per power level, so this is the highest power that has a sprite.
        /// </summary>
        public int MaxPower => sprites.Length;

        void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
            _birth = SessionAssistant.Instance.EventCount;
        }

        void OnDestroy()
        {
            if (!FieldAssistant.HasInstance)
                return;
            FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public virtual void Initialize(int power)
        {
            SetPower(power);
        }

        /// <summary>
        /// Negative values clamp to 0. At 0 the sprite is left as it was, because the object is
        /// about to be removed.
        /// </summary>
        public virtual void SetPower(int power)
        {
            this.power = Mathf.Max(0, power);
            if (this.power > 0)
                artRoot.SetFirstRenderer(sprites[this.power - 1]);
        }

        public virtual void TryCrush()
        {
            if (_birth == SessionAssistant.Instance.EventCount)
                return;
            if (power <= 0)
                return;

            _birth = SessionAssistant.Instance.EventCount;

            // Example: power 2 becomes 1 and shows sprites[0]. Power 1 becomes 0, keeps its
            // sprite, and is then removed.
            SetPower(power - 1);
            PoolManager.Instance.IceCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
            if (power == 0)
            {
                GetRoot().RemoveAbility(this);
                Destroy(gameObject);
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
            return artRoot.GetOrderLayer();
        }

        public override void SetLayer(int layer)
        {
            artRoot.SetOrderLayer(layer);
        }

        public override bool OnMatch()
        {
            AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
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
            var chip = GetSlot().GetChip();

            if ((chip && chip is Nut) || chip is Cap || chip is Shovel)
            {
                AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
                TryCrush();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Forcing power to 1 makes the next crush final. The event-count guard in TryCrush still
        /// applies, though, so a clear in the same event as creation or an earlier crush leaves the
        /// ice at power 1.
        /// </summary>
        public override bool OnClear()
        {
            power = 1;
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
        }

        public override void OnMove(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Vector3 position,
            Side side)
        {
        }
    }
}
