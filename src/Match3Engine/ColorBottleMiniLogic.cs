/*
 * When a level has colour bottles, it routes chips that no goal takes into a bottle of the same
 * colour instead of dropping them. Initialize marks this mini-logic complete, replaces the level's
 * OnCollectItem handler and caches the bottles on the field. Each handled chip reserves space in
 * the chosen bottle at once, flies there and then fills it. The session's processing counter stays
 * raised until the bottle stops animating.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    /// <summary>
    /// Если бутылки есть на уровне - фишки цветов на поле добавляются только через бутылки.
    /// </summary>
    public class ColorBottleMiniLogic : LevelMiniLogic
    {
        List<UnityEngine.MonoBehaviour> _cachedBottles = new List<UnityEngine.MonoBehaviour>();
        
        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            // Marked complete immediately, since it adds no goal of its own.
            _complete = true;
            // A plain assignment, so any handler set earlier is replaced.
            SessionAssistant.logic.OnCollectItem = ChipCollectHandler;
            _cachedBottles = FieldAssistant.Instance.ForceCachedItemsList(typeof(ColorBottle));
        }

        /// <summary>
        /// Returns true when a bottle takes the chip. It then fills the bottle asynchronously and
        /// reports the item as handled to Collect.
        /// </summary>
        bool ChipCollectHandler(CollectItemData data)
        {
            if (_cachedBottles.Count > 0)
            {
                //подходящие бутылки
                List<ColorBottle> bottles = new List<ColorBottle>();
                ColorBottle b;
                for (int i = _cachedBottles.Count - 1; i >= 0; i--)
                {
                    b = _cachedBottles[i] as ColorBottle;
                    if (b.ItSameColor(data.id) && b.FullReserve == false)
                        bottles.Add(b);
                }

                //Выбираем бутылку с максимальной ёмкостью и подходящим цветом
                if (bottles.Count > 0)
                {
                    // Bottles are sorted by Capacity, highest first. For example, with capacities
                    // 3 and 5, the 5 is chosen.
                    bottles.Sort((x, y) => { return y.Capacity.CompareTo(x.Capacity); });
                    b = bottles[0];
                    // The space is reserved before the flight, so later chips see FullReserve and
                    // go elsewhere rather than overfilling.
                    b.ReserveCapacity(1f);
                    StartCoroutine(CollectChipRoutine(b, data));
                    return true;
                }
            }
            return false;
        }

        IEnumerator CollectChipRoutine(ColorBottle bottle, CollectItemData data)
        {
            SessionAssistant.Instance.processing++;
            UnityEngine.GameObject flyChip = null;
            if (data.objGenerator != null)
                flyChip = data.objGenerator();
            else
                flyChip = CopyChip(data.item);
            
            flyChip.transform.position = data.bornPos;
            var animDuration = flyChip.GetComponent<FlyAnimation>().FlyTo(bottle.transform.position, 1, 1, null);

            AudioAssistant.Instance.Shot("MatchFly", 0.4f);

            // The routine waits out the full flight, unlike the goal flights in CollectLevelLogic,
            // which update 0.2 s early.
            yield return new UnityEngine.WaitForSeconds(animDuration);
            var poolable = flyChip.GetComponent<IUnityPoolable>();
            if (poolable != null)
                poolable.Despawn();
            else
                UnityEngine.Object.Destroy(flyChip);

            // The move sound plays only when the bottle is not already animating, so overlapping
            // fills do not restart it.
            if (!bottle.IsProcessing())
            {
                AudioAssistant.Instance.Shot(bottle.AudioFXData.MoveClipName, 0);
            }
            bottle.FillIn(1f);
            while (bottle.IsProcessing())
                yield return 0;
            // With no moves left, the routine waits another 0.5 s and re-checks the bottle's
            // animation before releasing processing.
            if (SessionAssistant.logic.MovesCount == 0)
            {
                yield return new UnityEngine.WaitForSeconds(0.5f);
                while (bottle.IsProcessing())
                {
                    yield return 0;
                }
            }
            SessionAssistant.Instance.processing--;
        }

        /// <summary>
        /// Copies only the chip's top sprite onto an object from the roller-chip pool. No overlay
        /// child is copied.
        /// </summary>
        UnityEngine.GameObject CopyChip(UnityEngine.Transform chip)
        {
            var s = chip.GetComponentInChildren<UnityEngine.SpriteRenderer>();
            var source = PoolManager.Instance.CollectRollerChip_Pool.GetObject();
            var ss = source.GetComponent<UnityEngine.SpriteRenderer>();
            ss.color = s.color;
            ss.sprite = s.sprite;
            source.Spawn(null, chip.transform.position);
            source.transform.localScale = chip.transform.localScale;
            return source.gameObject;
        }
    }
}
