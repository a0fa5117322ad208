/*
 * Tracks "collect N items" goals for a match-3 level and drives their HUD counters. Initialize
 * builds the goal list from the field data, orders it by priority and opens HUD slots in the same
 * order. It then fires OnInitialized so that mini-logics can look up their entries. Collect bumps
 * collectedNow at match time and starts an animation or a short delay that later bumps collected.
 * Each coroutine raises SessionAssistant.processing while it runs and calls TryFinishLevel when
 * done. Items no goal takes are offered to OnCollectItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Общая логика для уровней, где нужно собрать определенное количество предметов
    /// </summary>
    public class CollectLevelLogic : LevelLogic
    {
        /// <summary>
        /// Live goal entries in HUD order. They are class instances, so edits through Collect or
        /// GetCollectingProgressData change progress directly.
        /// </summary>
        protected CollectingProgressData[] _collecting;
        /// <summary>
        /// Tasks from AddCollectTask, appended after the sorted goals on the next Initialize.
        /// </summary>
        protected List<CollectingProgressData> _extraCollectList;
        /// <summary>
        /// Raised once at the end of Initialize, after _collecting holds the new goals.
        /// </summary>
        public Action OnInitialized;

        public CollectingProgressData[] Collecting
        {
            get { return _collecting; }
            // Assigning a new array also refreshes every HUD slot from it.
            set { _collecting = value; UpdateCollectingDataInHUD(); }
        }

        /// <summary>
        /// Judged on collected, the count the HUD has caught up to. It becomes true only after fly
        /// animations land and all mini-logics report complete.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                for (int i = 0; i < _collecting.Length; i ++)
                    if (_collecting[i].collected < _collecting[i].need)
                        return false;
                return IsAllMiniLogicsComplete();
            }
        }

        /// <summary>
        /// Same test on collectedNow, which is counted at match time. It can be true while chips
        /// are still flying.
        /// </summary>
        private bool IsCompleteNow
        {
            get
            {
                for (int i = 0; i < _collecting.Length; i ++)
                    if (_collecting[i].collectedNow < _collecting[i].need)
                        return false;
                return IsAllMiniLogicsComplete();
            }
        }

        /// <summary>
        /// Список id предметов, которые еще нужно собрать
        /// </summary>
        public List<int> GetNeedCollectList(bool lowProbability = false)
        {
            // Returns ids whose collectedNow is below need. With lowProbability, it keeps only
            // those whose chip probability in ChipSet is under 100.
            List<int> ret = new List<int>();
            if (lowProbability)
            {
                foreach (var d in _collecting)
                    if (d.collectedNow < d.need && ChipSet.GetChipProbability(d.id) < 100)
                        ret.Add(d.id);
            }
            else
            {
                foreach (var d in _collecting)
                    if (d.collectedNow < d.need)
                        ret.Add(d.id);
            }
            return ret;
        }

        /// <summary>
        /// Список id предметов, которых сейчас нет в списках для сбора
        /// </summary>
        /// <returns></returns>
        public List<int> GetNotCollectedList()
        {
            // Walks ids 0 to 6 and returns each one that is not an unfinished goal. For example,
            // with goal 2 at 1/5 and goal 4 at 3/3, the result is 0, 1, 3, 4, 5, 6.
            List<int> ret = new List<int>();
            
            for (int i = 0; i < 7; i ++)
            {
                bool add = false;
                foreach (var d in _collecting)
                {
                    if (i == d.id && d.collectedNow < d.need)
                    {
                        add = true;
                        break;
                    }
                }

                if (!add)
                {
                    ret.Add(i);
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Идет сбор предметов
        /// </summary>
        public override void Initialize(int levelNum, Match3Level.FieldData fd)
        {
            // Emptied before base initialization and replaced only at the end, once the new list
            // is complete.
            _collecting = new CollectingProgressData[0];
            base.Initialize(levelNum, fd);

            List<CollectingProgressData> needsCollecting = new List<CollectingProgressData>();

            if (fd.snailGoal != null)
            {
                // Snail and turtle goals use fixed ids 50 and 52 rather than a colour id.
                needsCollecting.Add(new CollectingProgressData { id = 50, need = fd.snailGoal.count, collected = 0, collectedNow = 0, priority = fd.snailGoal.goalPriority });
            }

            if (fd.turtleGoal != null)
            {
                needsCollecting.Add(new CollectingProgressData { id = 52, need = fd.turtleGoal.count, collected = 0, collectedNow = 0, priority = fd.turtleGoal.goalPriority });
            }

            if (HasMiniLogic<LizardMiniLogic>())
            {
                needsCollecting.Add(new CollectingProgressData { id = (int)ChipType.Lizard, need = fd.lizardSettings.squidLevelTarget, collected = 0, collectedNow = 0, priority = fd.lizardSettings.goalPriority });
            }

            if (fd.jam != null)
            {
                int juiceId = (int)ChipType.Jam;
                // An art skin of 1 switches the jam goal to id 9. Anything looking the goal up by
                // id must use the same value.
                if (fd.jam.artSkinId == 1)
                    juiceId = 9;
                needsCollecting.Add(new CollectingProgressData { id = juiceId, need = fd.jam.total, collected = 0, collectedNow = 0, priority = fd.jam.goalPriority });
            }

            if (fd.starGoal1 != null)
            {
                needsCollecting.Add(new CollectingProgressData { id = fd.starGoal1.colorId, need = fd.starGoal1.count, collected = 0, collectedNow = 0, priority = fd.starGoal1.goalPriority });
            }

            if (fd.starGoal2 != null)
            {
                needsCollecting.Add(new CollectingProgressData { id = fd.starGoal2.colorId, need = fd.starGoal2.count, collected = 0, collectedNow = 0, priority = fd.starGoal2.goalPriority });
            }

            if (fd.goal1 != null)
            {
                needsCollecting.Add(new CollectingProgressData { id = fd.goal1.colorId, need = fd.goal1.count, collected = 0, collectedNow = 0, priority = fd.goal1.goalPriority });
            }
            if (fd.goal2 != null)
            {
                needsCollecting.Add(new CollectingProgressData { id = fd.goal2.colorId, need = fd.goal2.count, collected = 0, collectedNow = 0, priority = fd.goal2.goalPriority });
            }
            if (fd.goal3 != null)
            {
                needsCollecting.Add(new CollectingProgressData { id = fd.goal3.colorId, need = fd.goal3.count, collected = 0, collectedNow = 0, priority = fd.goal3.goalPriority });
            }
            
            // сортируем элементы в порядке убывания по их приоритету
            needsCollecting.Sort((x, y) => { return y.priority.CompareTo(x.priority); });            
            
            // и в конец записываем вспомогательные задания
            if (_extraCollectList != null && _extraCollectList.Count > 0)
            {
                // Extra tasks skip the priority sort and keep their insertion order after the
                // sorted goals. For example, priorities 1, 3, 2 plus one extra task come out as 3,
                // 2, 1, extra. List.Sort is unstable, so goals with equal priority may swap.
                needsCollecting.AddRange(_extraCollectList);
            }

            // Rebuilt on each Initialize from the goals below.
            _lockReplaceIds = new List<int>();

            foreach (CollectingProgressData c in needsCollecting)
            {
                // Goal ids up to 5, and id 10, that ChipSet does not currently contain are
                // recorded.
                if (c.id <= 5 || c.id == 10)
                {
                    if (!ChipSet.HasChip(c.id))
                    {
                        _lockReplaceIds.Add(c.id);
                    }
                }
                // Только для бутылок
                if (c.id == 29)
                {
                    // For the bottle goal, every colour listed by any bottle that ChipSet lacks is
                    // added once. The Contains check prevents duplicates across bottles.
                    for (int j = 0; j < fd.colorBottles.Length; j++)
                    {
                        for (int i = 0; i < fd.colorBottles[j].colorEnumeration.Length; i++)
                        {
                            int color = fd.colorBottles[j].colorEnumeration[i];
                            if (!_lockReplaceIds.Contains(color) && !ChipSet.HasChip(color))
                            {
                                _lockReplaceIds.Add(color);
                            }
                        }
                    }
                }
            }

            // HUD slots are added in the final list order, so the panel order matches _collecting
            // index order.
            for (int i = 0; i < needsCollecting.Count; i++)
            {
                HUDController.Instance.AddSlotToCollectPanel(needsCollecting[i].id, needsCollecting[i].need);
            }
            
            // Assigned to the field rather than the Collecting property, so no HUD refresh runs
            // here. The slots were just created with their need values.
            _collecting = needsCollecting.ToArray();            
            
            // Fired only after _collecting is set, so handlers can call GetCollectingProgressData.
            if (OnInitialized != null)
                OnInitialized();
        }

        /// <summary>
        /// Returns the first entry with that id, or null when the level has no such goal. The entry
        /// is the live object, not a copy.
        /// </summary>
        public CollectingProgressData GetCollectingProgressData(int id)
        {
            for (int i = 0; i < _collecting.Length; i ++)
                if (_collecting[i].id == id)
                    return _collecting[i];
            return null;
        }

        /// <summary>
        /// Only takes effect on the next Initialize call.
        /// </summary>
        public void AddCollectTask(CollectingProgressData data)
        {
            if (_extraCollectList == null)
            {
                _extraCollectList = new List<CollectingProgressData>();
            }

            _extraCollectList.Add(data);
        }

        /// <summary>
        /// The first entry with a matching id that is still below need takes the item. Its
        /// collectedNow rises at once, and collected follows by one of three paths: immediately for
        /// manual items, after 0.1 s for simple ones, or when the fly animation lands. Returns true
        /// whenever a goal took the item. Otherwise it returns whatever OnCollectItem says, or
        /// false when no handler is set.
        /// </summary>
        public override bool Collect(CollectItemData data)
        {
            foreach (CollectingProgressData p in _collecting)
            {
                if (p.id == data.id && p.collectedNow < p.need)
                {
                    p.collectedNow ++;
                    if (data.manual)
                        p.collected ++;
                    else if (data.simple)
                        StartCoroutine(CollectChipSimpleRoutine(null, data.id, 1, 0.1f));
                    else
                        StartCoroutine(CollectChipRoutine(data));
                
                    // Input is locked as soon as the last needed item is matched, before the
                    // animations finish. Both branches return true.
                    if (IsCompleteNow)
                    {
                        ControlAssistant.Instance.LockInput();
                        return true;
                    }                    
                
                    return true;
                }
            }
            
            // Only reached when no goal took the item, for example because its goal was already
            // full.
            if (OnCollectItem != null && OnCollectItem(data))
                return true;

            return false;
        }

        /// <summary>
        /// Keeps processing raised for the whole flight. When the HUD gives no slot position for
        /// the id, nothing flies and collected is left unchanged here.
        /// </summary>
        IEnumerator CollectChipRoutine(CollectItemData data)
        {
            SessionAssistant.Instance.processing ++;
            var slotPos = HUDController.Instance.GetCollectPanelSlotPos(data.id);
            if (slotPos != null)
            {
                GameObject flyChip = null;
                // The fly object is chosen in order: a custom generator, then a pooled copy keyed
                // by idSign, then a sprite copy of the item.
                if (data.objGenerator != null)
                    flyChip = data.objGenerator();
                else
                    flyChip = data.idSign == null ? CopyChip(data.item) : CopyChip(data.item, data.idSign);

                flyChip.transform.position = data.bornPos;
                
                // FlyTo returns the flight duration, which sets when the counter updates.
                var animDuration = flyChip.GetComponent<FlyAnimation>().FlyTo((Vector3) slotPos, 1, 1, null);

                if (AudioAssistant.HasInstance)
                    AudioAssistant.Instance.Shot("MatchFly", 0.4f);

                yield return StartCoroutine(AddCollectSlotValue(flyChip, data.id, 1, animDuration));
            }

            // Processing is decremented before TryFinishLevel runs.
            SessionAssistant.Instance.processing --;
            TryFinishLevel();
        }

        /// <summary>
        /// Takes a pooled object from the pool for this id and places it at the chip's position and
        /// scale.
        /// </summary>
        GameObject CopyChip(Transform chip, string id)
        {
            var cover = PoolManager.Instance.CollectChip_Pools[id].GetObject();
            cover.Spawn(null, chip.transform.position);
            cover.transform.localScale = chip.transform.localScale;
            return cover.gameObject;
        }

        /// <summary>
        /// Copies the first SpriteRenderer found on or under the chip onto a pooled fly object.
        /// That renderer's first child, if it has a SpriteRenderer, is copied as an overlay.
        /// </summary>
        GameObject CopyChip(Transform chip)
        {
            var s = chip.GetComponentInChildren<SpriteRenderer>();
            SpriteRenderer ss = null;
            if (s.transform.childCount > 0)
                ss = s.transform.GetChild(0).GetComponent<SpriteRenderer>();

            var source = PoolManager.Instance.CollectChip_Pool.GetObject();
            var sp = source.GetComponent<SpriteRenderer>();
            var spss = sp.transform.GetChild(0).GetComponent<SpriteRenderer>();
            // The pooled overlay is shown only when the source chip had one, so an overlay left
            // from an earlier use is hidden.
            spss.enabled = ss != null;
            if (ss)
            {
                spss.color = ss.color;
                spss.sprite = ss.sprite;
                spss.transform.localPosition = ss.transform.localPosition;
                spss.transform.localScale = ss.transform.localScale;
            }
            sp.color = s.color;
            sp.sprite = s.sprite;

            source.Spawn(null, chip.transform.position);
            source.transform.localScale = chip.transform.localScale;

            return source.gameObject;
        }

        /// <summary>
        /// Adds count to the first entry with slotId whose collected still trails collectedNow,
        /// updates its HUD slot, removes the fly object and pulses the slot.
        /// </summary>
        IEnumerator AddCollectSlotValue(GameObject go, int slotId, int count, float delay)
        {
            // The counter updates 0.2 s before the flight ends. A 1.0 s flight updates at 0.8 s.
            yield return new WaitForSeconds(delay - 0.2f);

            for (int i = 0; i < _collecting.Length; i ++)
            {
                // The collected < collectedNow guard keeps collected from passing the number
                // actually matched.
                if (_collecting[i].id == slotId && _collecting[i].collected < _collecting[i].collectedNow)
                {
                    _collecting[i].collected += count;
                    HUDController.Instance.SetCollectPanelSlotData(slotId, _collecting[i].collected, _collecting[i].need);
                    if (go != null)
                    {
                        // Pooled objects go back to their pool, and other objects are destroyed.
                        var poolable = go.GetComponent<IUnityPoolable>();
                        if (poolable != null)
                            poolable.Despawn();
                        else
                            Destroy(go);
                    }
                    var collectInfo = HUDController.Instance.GetCollectPanelSlot(slotId);
                    if (collectInfo != null)
                    {
                        collectInfo.PlayPulseAnimation();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Used for simple items with no flight. Collect passes go as null, so nothing is destroyed
        /// on that path.
        /// </summary>
        IEnumerator CollectChipSimpleRoutine(GameObject go, int slotId, int count, float delay)
        {
            SessionAssistant.Instance.processing ++;
            WaitForSeconds wait = new WaitForSeconds(delay);

            yield return wait;

            for (int i = 0; i < _collecting.Length; i ++)
            {
                if (_collecting[i].id == slotId && _collecting[i].collected < _collecting[i].collectedNow)
                {
                    _collecting[i].collected += count;
                    HUDController.Instance.SetCollectPanelSlotData(slotId, _collecting[i].collected, _collecting[i].need);
                    if (go != null)
                        Destroy(go);
                    break;
                }
            }

            SessionAssistant.Instance.processing --;
            TryFinishLevel();
        }

        #region -= Require collect panel settings =-

        /// <summary>
        /// Pushes collected and need for every goal to its HUD slot.
        /// </summary>
        public void UpdateCollectingDataInHUD()
        {
            foreach (CollectingProgressData data in _collecting)
            {
                HUDController.Instance.SetCollectPanelSlotData(data.id, data.collected, data.need);
            }
        }
        #endregion

        /// <summary>
        /// One goal entry. collectedNow counts items matched, collected counts items shown on the
        /// HUD and trails collectedNow, need is the target, and priority orders goals with the
        /// highest first.
        /// </summary>
        [Serializable]
        public class CollectingProgressData
        {
            public int id;
            public int collectedNow;
            public int collected;
            public int need;
            public int priority;
        }
    }
}
