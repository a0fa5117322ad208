/*
 * Adds a stone blocker with level-based sprites, registered in the FieldAssistant cache.
 * Explosions crack it at any level, near matches crack it only at level 1, and direct matches
 * leave it alone but report true. TryCrush lowers the level at most once per event count unless
 * forced. At zero it reshades gravity, plays the "Destroy" clip, removes the ability and destroys
 * the object once the clip ends.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Stone : Match3Engine.Core.Ability.Ability
    {
        [SerializeField] private Sprite[] sprites;
        private int _birth;
        private int _level = 1;


        void Awake()
        {
            // Fills the inherited animation field from this object's Animation component.
            _animation = GetComponent<Animation>();
            FieldAssistant.Instance.CacheItem(this);
        }

        void OnDestroy()
        {
            if (!FieldAssistant.HasInstance)
                return;
            FieldAssistant.Instance.RemoveCachedItem(this);
        }

        /// <summary>
        /// Level must be at least 1 to index sprites. Level 3 shows sprites[2].
        /// </summary>
        public void Initialize(int level)
        {
            _level = level;
            _birth = SessionAssistant.Instance.EventCount;
            artRoot.SetFirstRenderer(sprites[_level - 1]);
        }
        
        public override int GetLayer()
        {
            return 0;
        }

        public override void OnClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }

        public override bool OnExplode()
        {
            TryCrush();
            return true;
        }

        public override void OnFocused()
        {
        }

        public override bool OnMatch()
        {
            return true;
        }

        public override bool OnMatchNear(int nearId)
        {
            if (_level == 1)
            {
                AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
                TryCrush();
            }

            return false;
        }

        public override void OnMove(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Vector3 position, Side side)
        {
        }

        public override void OnPressDown(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
        }

        public override void OnPressUp(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
        }

        public override void OnSwap(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Side swapSide)
        {
        }

        public override void OnUnfocused()
        {
        }

        public override void SetLayer(int layer)
        {
        }

        /// <summary>
        /// Тригерный метод уничтожения стоуна.
        /// </summary>
        public bool TryCrush(bool force = false)
        {
            // Without force, a hit already taken this event or a level already at zero returns
            // false. Force skips both checks.
            if (!force)
                if (_birth == SessionAssistant.Instance.EventCount || _level <= 0)
                    return false;
            
            _birth = SessionAssistant.Instance.EventCount;
            PoolManager.Instance.StoneCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
            --_level;
            if (_level == 0)
            {
                SlotGravity.Reshading();
                var anim = GetComponent<Animation>();
                anim.Play("Destroy");

                GetRoot().RemoveAbility<Stone>(this);
                // The ability is removed at once so the field stops seeing the stone. The object
                // itself lives until the "Destroy" clip has played.
                Destroy(gameObject, anim.GetClip("Destroy").length);
                return true;
            }

            // A level with no matching sprite keeps its current art.
            if (_level - 1 < sprites.Length)
                artRoot.SetFirstRenderer(sprites[_level - 1]);
            
            return true;
        }

        public override bool OnClear()
        {
            // Level 1 plus force removes the stone in one clear, whatever its level or birth
            // event.
            _level = 1; 
            TryCrush(true);
            return true;
        }
    }
}
