/*
 * Shovel is a chip that is collected and destroyed when it is matched, matched near, exploded or
 * cleared. TryCrush records the session event, so a shovel reacts at most once per event unless
 * forced. The clear reaction is the one that forces it.
 */
using Core.InputModule.GameHandlers;
using UnityEngine;

namespace Match3Engine
{
    public class Shovel : Chip
    {
        /// <summary>
        /// EventCount from Awake or from the last accepted crush.
        /// </summary>
        private int _birth;

        protected override void Awake()
        {
            base.Awake();

            _birth = SessionAssistant.Instance.EventCount;
        }

        public bool TryCrush(bool force = false)
        {
            // force skips both the same-event check and the already-destroying check.
            if (!force)
                if (_birth == SessionAssistant.Instance.EventCount ||
                    destroing)
                    return false;

            _birth = SessionAssistant.Instance.EventCount;
            destroing = true;

            var colLogic = SessionAssistant.logic;
            var colItem = new CollectItemData()
            {
                id = id,
                item = _tr,
                bornPos = _tr.position
            };
            // A rejected collect is only logged; the shovel is still destroyed and true is
            // returned.
            if (!colLogic.Collect(colItem))
            {
                Debug.LogError("Can't collect shovel!");
            }
            DestroyChip();

            return true;
        }

        #region OverrideMethods

        #region Reactions

        protected override bool DoMatch()
        {
            TryCrush();
            // A direct match crushes the shovel but always reports false.
            return false;
        }

        protected override bool DoMatchNear(int nearId)
        {
            return TryCrush();
        }

        protected override bool DoExplode()
        {
            return TryCrush();
        }

        protected override bool DoClear()
        {
            // Clears always crush, even within the event in which the shovel was created.
            return TryCrush(true);
        }

        #endregion Reactions

        #endregion OverrideMethods
    }
}
