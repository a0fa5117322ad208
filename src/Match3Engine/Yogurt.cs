/*
 * Makes a yogurt cell on the match-3 field that is crushed by a match on it, a match beside it, an
 * explosion or a clear. Crushing spawns an effect, hands a Honey collect item to the session
 * logic, removes the ability and destroys the object. All instances share a static change counter.
 * Each crush or initialization bumps it, and every instance compares it in Update so it can redraw
 * its tile borders against neighbouring yogurt cells.
 */
namespace Match3Engine
{
    using UnityEngine;

    public sealed class Yogurt : Core.Ability.Ability
    {
        private static int honeyChanges;

        public SpriteRenderer Sr;
        public Sprite[] sprites;

        private BorderedTile _tile;
        private int _prevChangesId;

        private void Awake()
        {
            _tile = GetComponent<BorderedTile>();
            // Uses a child SpriteRenderer only when none was assigned.
            if (!Sr)
            {
                Sr = GetComponentInChildren<SpriteRenderer>();
            }

            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            // Skips removal when no FieldAssistant instance exists.
            if (FieldAssistant.HasInstance)
            {
                FieldAssistant.Instance.RemoveCachedItem(this);
            }
        }

        private void Update()
        {
            if (_prevChangesId != honeyChanges)
            {
                _prevChangesId = honeyChanges;
                UpdateBorders();
            }
        }

        public void Initialize()
        {
            GetComponent<Animation>().Play("Appear");

            if (sprites.Length > 0)
            {
                Sr.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
            }

            // Bumps the shared counter and records the new value, so this instance does not redraw
            // a second time while every other instance redraws on its next Update.
            _prevChangesId = ++honeyChanges;
            UpdateBorders();
        }

        public void TryCrush()
        {
            PoolManager.Instance.HoneyCrushEffect_Pool
                .GetObject().Spawn(null, transform.position);

            var collector = SessionAssistant.logic;
            var data = new CollectItemData
            {
                id = (int)ChipType.Honey,
                item = transform,
                bornPos = transform.position,
                objGenerator = () => PoolManager.Instance.FlyHoney_Pool
                    .GetObject().Spawn(null, Vector3.down * 100).gameObject
            };
            collector.Collect(data);
            // Bumping after the collect call makes the other instances recompute their borders on
            // a later Update, after this ability has been removed below.
            honeyChanges++;
            GetRoot().RemoveAbility(this);
            Destroy(gameObject);
        }

        private void UpdateBorders()
        {
            foreach (var dirs in Utils.DirMap)
            {
                var neighborPos = dirs.Value;
                var neighborSlot= FieldAssistant.Instance.GetSlot(X + neighborPos[0], Y + neighborPos[1]);
                // An edge flag is true when the neighbouring slot is missing, empty or holds a
                // chip without a Yogurt ability, and false only next to another yogurt.
                _tile.Env[dirs.Key] = neighborSlot == null || neighborSlot.GetChip() == null ||
                                      !neighborSlot.GetChip().GetAbility<Yogurt>();
            }

            // Applies the flags once every direction has been set.
            _tile.UpdateState();
        }

        public override void OnFocused() { }

        public override void OnUnfocused() { }

        public override int GetLayer()
        {
            return 0;
        }

        public override void SetLayer(int layer) { }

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

        public override bool OnClear()
        {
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

        public override void OnMove(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor, Vector3 position, Side side)
        {
        }
    }
}
