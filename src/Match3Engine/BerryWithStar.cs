/*
 * A star berry chip that FieldAssistant caches on Awake and uncaches in DestroyChip. Its collectId
 * is 40 + id, or 46 for id 10. At crush time it becomes 47 when
 * BerryWithStarMiniLogic.CollectAllBerries is set. Match, explode and clear all go through
 * TryCrush. That collects the berry through the session logic or plays a destroy animation and
 * effect first, and ends in DestroyChip either way.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
	public sealed class BerryWithStar : Chip
	{
	    protected override void Awake()
	    {
		    base.Awake();
		    
		    // For example id 3 gives collectId 43, and id 10 gives 46 instead of 50.
		    collectId = 40 + id;
		    if (id == 10)
		    {
			    collectId = 46;
		    }
		    
			FieldAssistant.Instance.CacheItem(this);
		}

		protected override void DestroyChip()
	    {
		    matching = false;

		    // The cache entry is removed only while a FieldAssistant instance exists.
		    if (FieldAssistant.HasInstance)
				FieldAssistant.Instance.RemoveCachedItem(this);
			
		    base.DestroyChip();
	    }

		/// <summary>
		/// starSpriteId goes to ChipArtSkins when that component is present; otherwise nothing
		/// changes.
		/// </summary>
		public void Initialize(int starSpriteId)
		{
			var artSkins = GetComponent<ChipArtSkins>();
			if (artSkins)
				artSkins.Initialize(starSpriteId, true);
		}

		public bool TryCrush()
		{
			if (destroing)
				return false;

			destroing = true;

			StartCoroutine(CrushFunction());
			return true;
		}

		IEnumerator CrushFunction()
		{
			collapseToPowerup = false;
            matching = true;
            
            if (BerryWithStarMiniLogic.CollectAllBerries)
            {
                collectId = 47;
            }

			// The sign keeps the per-colour id even when collectId is 47: id 2 still gives
			// "CollectChip_42".
			int siqnId = 40 + id;
			if (id == 10)
				siqnId = 46;

			var logic = SessionAssistant.logic;
			if (logic.Collect(new CollectItemData
			{
				id = collectId,
				item = _tr,
				bornPos = _tr.position,
				idSign = "CollectChip_" + siqnId
			}))
			{

				AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
				DestroyChip();
				yield break;
			}

			yield return StartCoroutine(DestroyChipNowRoutine());

			yield break;
        }

		IEnumerator DestroyChipNowRoutine()
		{
			PlayAnimation("Destroy");

			AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);

			// An id up to 5 uses the effect pool at that index and id 10 uses pool 7; any other
			// id, including 6, spawns no effect.
			if (id <= 5)
			{
				PoolManager.Instance.BerryCrushEffect_Pools[id].GetObject().Spawn(null, _tr.position);
			}
			else if (id == 10)
			{
				PoolManager.Instance.BerryCrushEffect_Pools[7].GetObject().Spawn(null, _tr.position);
			}

			yield return new WaitForSeconds(0.1f);

			matching = false;
			
			// The chip leaves its slot only after the 0.1 s delay, while the destroy animation is
			// still playing.
			ParentRemove();

			WaitWhile wait_anim = new WaitWhile(() => AnimationIsPlaying);

			yield return wait_anim;

			DestroyChip();
		}

        protected override bool DoMatch()
        {
            return TryCrush();
        }

        protected override bool DoExplode()
        {
            return TryCrush();
        }

        protected override bool DoClear()
        {
            return TryCrush();
        }

        protected override bool DoMatchNear(int nearId)
        {
            return true;
        }
    }
}
