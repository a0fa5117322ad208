/*
 * Keeps star-berry chips spawning until the level's collection goals can be met, by adding and
 * removing their chip ids in the static ChipSet table. Initialize reads the star goals from
 * FieldData and picks one of two modes. When starGoal1's colorId is 47, it subscribes
 * RandChipGenerationHandler, which switches a list of fruit-based ids on and off. Otherwise it
 * builds one or two TaskData entries and places a first berry for each. TryAddBerryWS puts task
 * ids back and subscribes ChipGenerationHandler, which removes them once enough berries exist.
 * Progress comes from SessionAssistant.logic once its OnInitialized event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Match3Level;
using UnityEngine;

namespace Match3Engine
{
    public class BerryWithStarMiniLogic : LevelMiniLogic {
        /// <summary>
        /// Static flag that is true only in the colorId 47 mode; Initialize and ResetAll set it
        /// false first, so it describes the current level.
        /// </summary>
        public static bool CollectAllBerries = false;

        /// <summary>
        /// True while ChipGenerationHandler is subscribed, so TryAddBerryWS never subscribes it
        /// twice.
        /// </summary>
        private bool _waitForGeneration = false;
        /// <summary>
        /// Berry count seen on the last ChipGenerationHandler pass; the handler does work only when
        /// the list size differs from it.
        /// </summary>
        private int _berriesCount = 0;

        private TaskData _taskData;
        private CollectLevelLogic.CollectingProgressData[] _collecting;

        private List<TaskData> _tasks;
        private List<MonoBehaviour> _berries;
        /// <summary>
        /// Chip ids for the colorId 47 mode, one per level fruit: 40 plus the fruit's num, so
        /// fruits with num 1 and 3 give 41 and 43.
        /// </summary>
        private List<int> _randStars;

        public override void Initialize(FieldData fd) {
            base.Initialize(fd);

            // A zero chance becomes 100 before any TaskData copies it, so a goal given without a
            // chance still spawns instead of being skipped by the bornChance == 0 checks.
            if (fd.starGoal1 != null && fd.starGoal1.chance == 0) fd.starGoal1.chance = 100;
            if (fd.starGoal2 != null && fd.starGoal2.chance == 0) fd.starGoal2.chance = 100;

            _berries = FieldAssistant.Instance.ForceCachedItemsList(typeof(BerryWithStar));
            _berriesCount = _berries.Count;

            _complete = true;

            CollectAllBerries = false;

            // Progress data is read later, in SetCollectData, when the session logic raises
            // OnInitialized.
            SessionAssistant.logic.OnInitialized += SetCollectData;

            if (fd.starGoal1.colorId == 47)
            {
                CollectAllBerries = true;
                _taskData = new TaskData
                {
                    bornChance = fd.starGoal1.chance,
                    maxOnField = fd.starGoal1.maxOnField,
                    id = fd.starGoal1.colorId
                };

                _randStars = new List<int>();
                for (int i = 0; i < fd.fruits.Length; i++)
                    _randStars.Add(40 + fd.fruits[i].num);

                SlotGenerator.OnChipGenerated += RandChipGenerationHandler;
            }
            else
            {
                _tasks = new List<TaskData>();
                // colorId is the goal id minus 40, the same form GetBerriesCount compares after
                // subtracting 40 from each berry's collectId; e.g. id 43 gives 3.
                _tasks.Add(new TaskData
                {
                    bornChance = fd.starGoal1.chance,
                    maxOnField = fd.starGoal1.maxOnField,
                    id = fd.starGoal1.colorId,
                    colorId = fd.starGoal1.colorId - 40
                });

                if (fd.starGoal2 != null)
                    _tasks.Add(new TaskData
                    {
                        bornChance = fd.starGoal2.chance,
                        maxOnField = fd.starGoal2.maxOnField,
                        id = fd.starGoal2.colorId,
                        colorId = fd.starGoal2.colorId - 40
                    });

                //Main generation
                foreach (var t in _tasks)
                {
                    if (t.bornChance == 0) continue;
                    // Seeds one berry per active task only if none of that colour is already on
                    // the field.
                    if (GetBerriesCount(t.colorId) < 1) AddBerryInRandPos(t.id, t.colorId);
                }
            }
        }

        private void SetCollectData()//Call this on initialization event
        {
            // Unsubscribes itself so the progress array is captured once.
            SessionAssistant.logic.OnInitialized -= SetCollectData;
            _collecting = SessionAssistant.logic.Collecting;
        }

        public override void ResetAll() {
            base.ResetAll();
            CollectAllBerries = false;
            if (_tasks != null)
                _tasks.Clear();
            _taskData = null;
            SlotGenerator.OnChipGenerated -= RandChipGenerationHandler;
        }

        private void ChipGenerationHandler(SlotGenerator sg) {
            if (_berries.Count != _berriesCount) {
                _berriesCount = _berries.Count;

                var needGeneration = false;

                foreach (var t in _tasks) {
                    if (t.bornChance == 0) continue;

                    var berriesCount = GetBerriesCount(t.colorId);

                    // At or above maxOnField the id leaves the table; below it, the id leaves once
                    // collected plus on-field berries reach the need. E.g. need 10, collected 7, 3
                    // on field: 7 >= 10 - 3, so nothing more spawns.
                    if (berriesCount >= t.maxOnField)
                        ChipSet.RemoveChip(t.id);
                    else
                        foreach (var c in _collecting)
                            if (c.id == t.id) {
                                if (c.collectedNow >= c.need - berriesCount)
                                    ChipSet.RemoveChip(t.id);
                                else
                                    needGeneration = true;

                                break;
                            }
                }

                // With no task still short, the handler unsubscribes and clears _waitForGeneration
                // so a later TryAddBerryWS can subscribe it again.
                if (!needGeneration) {
                    SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
                    _waitForGeneration = false;
                }
            }
        }

        /// <summary>
        /// Hides any chip in a random replaceable slot and creates a BerryWithStar named "BerryWS"
        /// plus colorId there; returns false when no slot is given.
        /// </summary>
        private bool AddBerryInRandPos(int chipId, int colorId) { //Add berry in random pos
            var slot = FieldAssistant.Instance.GetRandomSlotToReplaceChip();
            if (slot != null) {
                if (slot.GetChip())
                    slot.GetChip().HideChip();

                FieldAssistant.Instance.GetNewChip<BerryWithStar>("BerryWS" + colorId, slot);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns at once in the colorId 47 mode, where _tasks is null; otherwise re-adds each
        /// still-needed task id with its bornChance and makes sure ChipGenerationHandler listens to
        /// remove it later.
        /// </summary>
        public void TryAddBerryWS() {
            if (_tasks == null)
                return;

            foreach (var t in _tasks) {
                if (t.bornChance == 0) continue;

                var berriesCount = GetBerriesCount(t.colorId);

                if (berriesCount < t.maxOnField)
                    foreach (var c in _collecting)
                        if (c.id == t.id && c.collectedNow < c.need - berriesCount) {
                            // An id already in the table keeps its current probability.
                            if (!ChipSet.HasChip(t.id))
                                ChipSet.AddChip(t.id, t.bornChance);

                            if (!_waitForGeneration) {
                                SlotGenerator.OnChipGenerated += ChipGenerationHandler;
                                _waitForGeneration = true;
                            }
                        }
            }
        }

        private void RandChipGenerationHandler(SlotGenerator slotGen)
        {
            var collectingData = _collecting.FirstOrDefault(x => x.id == _taskData.id);
            // True when berries already collected plus on the field reach the goal, meaning no
            // more spawns are needed.
            var endLevelGen = (collectingData.collectedNow + _berries.Count) >= collectingData.need;

            // Ids go in only while collected plus on-field is short of the need and the field is
            // below maxOnField; e.g. need 10, collected 4, 3 on field, max 5: 4 < 7 and 3 < 5, so
            // every fruit id is added.
            if (collectingData.collectedNow < collectingData.need - _berries.Count && _berries.Count < _taskData.maxOnField)
                for (var i = 0; i < _randStars.Count; i++)
                    if (!ChipSet.HasChip(_randStars[i]))
                        ChipSet.AddChip(_randStars[i], _taskData.bornChance);

            // At the field limit or once the goal is covered, every fruit id is removed; a covered
            // goal also unsubscribes the handler.
            if (_berries.Count >= _taskData.maxOnField || endLevelGen)
                for (var i = 0; i < _randStars.Count; i++)
                    if (ChipSet.HasChip(_randStars[i]))
                        ChipSet.RemoveChip(_randStars[i]);

            if (endLevelGen)
                SlotGenerator.OnChipGenerated -= RandChipGenerationHandler;
        }

        /// <summary>
        /// Counts berries whose collectId minus 40 equals id, skipping those being destroyed or
        /// collapsing into a powerup.
        /// </summary>
        private int GetBerriesCount(int id)
        {
            var res = 0;
            for (var i = 0; i < _berries.Count; i++)
            {
                var ws = _berries[i] as BerryWithStar;
                if (ws.collectId - 40 == id && !ws.destroing && !ws.collapseToPowerup)
                    res++;
            }

            return res;
        }

        /// <summary>
        /// Both events are static, so unsubscribing here stops them calling into a destroyed
        /// object.
        /// </summary>
        private void OnDestroy() {
            SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
            SlotGenerator.OnChipGenerated -= RandChipGenerationHandler;
        }

        /// <summary>
        /// Spawn settings for one star goal: id is the ChipSet chip id, colorId is that id minus
        /// 40, used for counting berries.
        /// </summary>
        public class TaskData {
            public int id;
            public int colorId;
            public int bornChance;
            public int maxOnField;
        }
    }
}
