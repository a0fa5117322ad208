/*
 * Controls how often jam chips spawn on the field, for levels with a jam goal. After the level
 * logic initializes, it finds the goal with id 8 and hooks the static chip-generation event. On
 * each generation it adds or removes id 8 in ChipSet. The decision uses the count already
 * collected, the jam on the field and the field limit.
 */
using System.Collections.Generic;

namespace Match3Engine
{
    /// <summary>
    /// Если Juice есть на уровне - соки на поле появляються только через него.
    /// </summary>
    public class JuiceMiniLogic : LevelMiniLogic
    {
        
        private int _bornChance;
        private int _maxOnField;
        private List<UnityEngine.MonoBehaviour> _fieldJams;
        private CollectLevelLogic.CollectingProgressData _collectData;
        
        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            // Without jam data it returns before marking itself complete or subscribing.
            if (fd.jam == null)
                return;
            _complete = true;
            _bornChance = fd.jam.chance;
            _maxOnField = fd.jam.maxOnField;
            _fieldJams = FieldAssistant.Instance.ForceCachedItemsList(typeof(Juice));

            // The goal list does not exist yet at this point, so the lookup waits for
            // OnInitialized.
            SessionAssistant.logic.OnInitialized += SetCollectData;
        }

        /// <summary>
        /// Вызывается после инициализации худ-панели для сбора 
        /// </summary>
        void SetCollectData()
        {
            // Unsubscribes first, so the lookup runs only once.
            SessionAssistant.logic.OnInitialized -= SetCollectData;
            _collectData = SessionAssistant.logic.GetCollectingProgressData(8);
            // If no goal has id 8, generation is never hooked and ChipSet is left alone.
            if (_collectData != null)
            {
                SlotGenerator.OnChipGenerated += ChipGenerationHandler;
            }
        }
        
        public override void ResetAll()
        {
            base.ResetAll();
            _bornChance = 0;
            _maxOnField = 0;
            if (_fieldJams != null)
                _fieldJams.Clear();            
        }
        
        void ChipGenerationHandler(SlotGenerator slotGen)
        {
            // jamEnough means the collected jam plus the jam on the field equals the goal. For
            // example, need 10, collectedNow 7 and 3 on the field make it true.
            bool jamEnough = _collectData.collectedNow + _fieldJams.Count == _collectData.need;
            int id = 8;
            // возможно включить
            if (_collectData.collectedNow < (_collectData.need - _fieldJams.Count) && _fieldJams.Count < _maxOnField && !ChipSet.HasChip(id))
            {
                ChipSet.AddChip(id, _bornChance);
            }
            // возможно выключить
            if (_fieldJams.Count >= _maxOnField || jamEnough)
            {
                if (ChipSet.HasChip(id))
                {
                    ChipSet.RemoveChip(id);
                }
            }
            // Once enough jam exists, the handler unhooks itself, so id 8 is never re-enabled.
            if (jamEnough)
            {
                SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
            }
        }
        
        void OnDestroy()
        {
            // The event is static, so it is unhooked when this object is destroyed.
            SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
        }
    }
}
