/*
 * Adds a soil layer over a chip, drawn as a bordered tile. Update re-runs DetectBorders whenever
 * SessionAssistant.changes differs from the last seen value. The power field selects the top
 * sprite. Matches, explosions, near matches and clears call TryCrush, which acts at most once per
 * event count and never in the spawning event. It spawns an effect and plays the configured sound,
 * and at zero it hides, removes and destroys the soil.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Soil : Match3Engine.Core.Ability.Ability
    {
        public int power;
        public string CrushSoundName;
        public Sprite[] sprites;

        [SerializeField] BorderedTile _tile;
        [SerializeField] SpriteRenderer _sr;
        [SerializeField] SpriteRenderer _topSr;

        /// <summary>
        /// Last seen value of SessionAssistant.changes. Starting at 0 means the first Update
        /// re-detects borders whenever that counter is non-zero.
        /// </summary>
        int _prevChangesId;
        int _birth;

        void Awake()
        {
            _birth = SessionAssistant.Instance.EventCount;
            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.CacheItem(this);
        }

        void OnDestroy()
        {
            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.RemoveCachedItem(this);
        }

        void Update()
        {
            if (_prevChangesId != SessionAssistant.Instance.changes)
            {
                _prevChangesId = SessionAssistant.Instance.changes;
                DetectBorders();
            }
        }

        /// <summary>
        /// The field is clamped to at least 0, but SetPower gets the raw argument. Borders are
        /// computed here at once rather than waiting for a change in Update.
        /// </summary>
        public void Initialize(int power)
        {
            this.power = Mathf.Max(0, power);
            SetPower(power);
            DetectBorders();
        }

        /// <summary>
        /// Power 2 shows sprites[1]. Zero or below hides the top renderer's object, and nothing
        /// here re-enables it.
        /// </summary>
        public void SetPower(int power)
        {
            if (power > 0)
            {
                _topSr.sprite = sprites[power - 1];
            }
            else
            {
                _topSr.gameObject.SetActive(false);
            }
        }

        public void TryCrush()
        {
            if (_birth == SessionAssistant.Instance.EventCount)
                return;

            if (power <= 0)
                return;

            _birth = SessionAssistant.Instance.EventCount;

            --power;
            SetPower(power);

            PoolManager.Instance.SoilCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot(CrushSoundName);

            if (power == 0)
            {
                // Deactivation hides the soil at once, because Unity's Destroy only takes effect
                // later in the frame.
                gameObject.SetActive(false);
                GetRoot().RemoveAbility<Soil>(this);
                Destroy(gameObject);
            }
        }

        void DetectBorders()
        {
            var self = GetSlot();
            if (!self)
                return;

            foreach (var env in Utils.DirMap)
            {
                var vector = env.Value;
                var other = FieldAssistant.Instance.GetSlot(self.x + vector[0], self.y + vector[1]);
                // True marks a border on that side. A missing neighbour or one holding a plain
                // chip gets a border. A neighbour with a Ground chip or a Soil-bearing chip joins
                // seamlessly.
                _tile.Env[env.Key] = !(other && (other.GetChip<Ground>()
                                                    || (other.GetChip() && other.GetChip().GetAbility<Soil>())));
            }

            _tile.UpdateState();
        }

        public override bool OnMatch()
        {
            TryCrush();
            return true;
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

        public override bool OnClear()
        {
            // Power is reset to 1 only outside the spawning event. In that event, TryCrush's guard
            // leaves the soil untouched anyway.
            if (_birth != SessionAssistant.Instance.EventCount)
                power = 1;
            TryCrush();
            return true;
        }

        public override void OnClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }
        
        #region NotUsed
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

        public override void OnPressDown(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            ;
        }

        public override void OnPressUp(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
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
        #endregion
    }
}
