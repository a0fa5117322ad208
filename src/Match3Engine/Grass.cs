/*
 * A layered grass substrate. Its level is the number of hits left, and it selects the sprite
 * shown. Each match or crush lowers the level and spawns a crush effect. When the level reaches
 * zero, the grass plays its destroy animation, leaves its slot, is destroyed and is passed to the
 * collect logic. It adds itself to the field cache on wake and removes itself on destroy.
 */
using Core.InputModule.GameHandlers;
using UnityEngine;
namespace Match3Engine
{
    public class Grass : Substrate
    {
        public Sprite[] sprites;

        private SpriteRenderer sr;

        public int level = 1;

        private void Awake()
        {
            sr = GetComponent<SpriteRenderer>();



            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public void Initialize(int power)
        {
            level = power;

            // Level n shows sprites[n-1]; a level past the end of the array keeps the current
            // sprite.
            if (level - 1 < sprites.Length)
                sr.sprite = (sprites[level - 1]);
        }

        public void TryCrush()
        {
            if (level <= 0)
                return;

            // The effect pool is picked by the level after the decrement, so a hit at level 2 uses
            // pool 1 and a hit at level 1 uses pool 0.
            level--;
            PoolManager.Instance.GrassCrushEffect_Pools[level].GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
            if (level < 1)
            {
                Animation anim = GetComponent<Animation>();
                anim.Play("Destroy");
                slot.RemoveSubstrate<Grass>();
                // collect
                Destroy(gameObject);
                // Unity defers Destroy to the end of the frame, so the transform and Id are still
                // readable here when the collect data is built.
                CollectLevelLogic coll = SessionAssistant.logic;
                CollectItemData data = new CollectItemData();
                data.id = Id;
                data.item = transform;
                data.bornPos = transform.position;
                data.idSign = "CollectChip_" + Id;
                coll.Collect(data);
                return;
            }
            else
                sr.sprite = (sprites[level - 1]);

        }

        public bool OnMatch()
        {
            AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
            TryCrush();
            // Always returns false, whatever the hit did.
            return false;
        }

        public void OnClick(IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }
    }
}
