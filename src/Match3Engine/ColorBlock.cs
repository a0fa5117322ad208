/*
 * A Chip with a color and a durability level. Initialize picks a sprite for the color and hides
 * one layer when the level is 1. TryCrush spends one level, at most once per SessionAssistant
 * event count. Explosions, clears and same-color neighbouring matches all go through TryCrush. At
 * level zero the chip plays its Destroy clip, sends a fly-to-collect item to the session logic and
 * destroys itself once the clip ends. Instances join FieldAssistant's item cache on Awake and
 * leave it on destroy.
 */
using UnityEngine;

namespace Match3Engine
{
    public class ColorBlock : Chip
    {
        #region Fields

        /// <summary>
        /// Indexed by level: entry 1 is hidden once the level is 1, both in Initialize and after a
        /// crush.
        /// </summary>
        public SpriteRenderer[] spritesToSet;

        /// <summary>
        /// Used directly when assigned in the inspector; otherwise Initialize loads a
        /// SpriteCollection named _spriteCollectionName from the "uibundle" bundle.
        /// </summary>
        [SerializeField] private SpriteCollection _spriteCollcetion;
        [SerializeField] private string _spriteCollectionName;

        private int _color = Constants.OUT_OF_RANGE_COLOR;
        private int _level = 1;
        /// <summary>
        /// EventCount recorded at Initialize and at each accepted hit. TryCrush ignores calls while
        /// EventCount still equals it, so one event damages the block at most once.
        /// </summary>
        private int _birth = 0;

        #endregion

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();
            if (FieldAssistant.Instance)
                FieldAssistant.Instance.CacheItem(this);
        }

        protected override void DestroyChip(float delay)
        {
            if (FieldAssistant.Instance)
                FieldAssistant.Instance.RemoveCachedItem(this);
            base.DestroyChip(delay);
        }

        #endregion

        #region Public

        public void StopAnimation()
        {
            if (_animation == null)
                return;
            _animation.Stop();
        }

        public void PlayAnimation(string name)
        {
            if (_animation == null)
                return;
            _animation.Play(name);
        }

        public void Initialize(int level, int color)
        {
            _color = color;
            _level = level;

            var bundle = _spriteCollcetion != null ? _spriteCollcetion :
                AssetBundlesLoader.Instance.GetBundleAssetByName<SpriteCollection>("uibundle", _spriteCollectionName, true);

            // Stamping the birth here makes a crush in the same event that created the block do
            // nothing.
            _birth = SessionAssistant.Instance.EventCount;

            // The group's first sprite goes onto the first renderer of the art root, but only when
            // the color is non-negative and the group has sprites.
            var sprites = bundle.GetSpriteGroup(_color).sprites;
            if (_color >= 0 && sprites != null)
            {
                var renderers = artRootComponent.GetRenders();
                if (renderers.Length > 0)
                {
                    renderers[0].gameObject.GetComponent<SpriteRenderer>().sprite = sprites[0];
                }
            }

            if (_level == 1)
                spritesToSet[_level].gameObject.SetActive(false);
        }

        public void TryCrush(bool force = false)
        {
            if (_birth == SessionAssistant.Instance.EventCount)
                return;
            _birth = SessionAssistant.Instance.EventCount;

            var anim = GetComponent<Animation>();

            PoolManager.Instance.ColorBoxCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);

            // Example: level 2 drops to 1, hides spritesToSet[1] and plays Damage; a hit in a
            // later event drops it to 0 and plays Destroy.
            _level--;
            if (_level == 1)
                spritesToSet[_level].gameObject.SetActive(false);

            if (_level > 0)
                anim.Play("Damage");

            if (_level == 0)
            {
                anim.Play("Destroy");
                SlotGravity.Reshading();

                //CollectFly
                var logic = SessionAssistant.logic;
                var collectData = new CollectItemData
                {
                    id = (int)ChipType.ColorBlock,
                    bornPos = _tr.position,
                    item = _tr,
                    objGenerator = delegate ()
                    {
                        return PoolManager.Instance.FlyToy_Pool.GetObject().Spawn(null, _tr.position).gameObject;
                    }
                };
                logic.Collect(collectData);

                // The destroy is delayed by the Destroy clip's length so the animation is not cut
                // off.
                float length = anim.GetClip("Destroy").length;
                DestroyChip(length);
            }
        }

        #endregion

        #region Protected

        protected override bool DoMatch() { return true; }

        protected override bool DoExplode()
        {
            TryCrush(false);
            return true;
        }

        protected override bool DoMatchNear(int nearId)
        {
            // Only a neighbouring match of the block's own color damages it; false tells the
            // caller the match had no effect.
            if (nearId != _color)
                return false;

            AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
            TryCrush(false);
            return true;
        }

        protected override bool DoClear()
        {
            // If the block was not already hit in this event, its level is forced to 1, so the
            // following TryCrush takes it to 0 and destroys it in a single clear. If it was
            // already hit, TryCrush returns at once.
            if (_birth != SessionAssistant.Instance.EventCount)
                _level = 1;
            TryCrush(false);
            return true;
        }

        #endregion

        public int GetLevel
        {
            get { return _level; }
        }
        protected override void DoClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }
    }
}
