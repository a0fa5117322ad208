/*
 * A chip with a power counter that each nearby match lowers; when it reaches zero the umbrella
 * takes a random color from its list, and from then on a match or explosion collects and destroys
 * it, while a clear does so at any power.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Umbrella : Chip
    {
        int[] _colors;
        int _power;

        /// <summary>
        /// colors is a comma-separated list of integers; int.Parse throws on any entry that is not
        /// one.
        /// </summary>
        public void Initialize(int power, string colors)
        {
            _power = power;
            var strs = colors.Split(',');
            _colors = new int[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                _colors[i] = int.Parse(strs[i]);
            }
        }

        protected override bool DoMatch()
        {
            TryCrush();
            return true;
        }

        protected override bool DoExplode()
        {
            TryCrush();
            return true;
        }

        protected override bool DoClear()
        {
            TryCrush(true);
            return true;
        }

        protected override bool DoMatchNear(int nearId)
        {
            TrySetMatchColor();
            return true;
        }

        /// <summary>
        /// Example: power 2 falls to 1 on the first nearby match and to 0 on the second, which then
        /// picks id and collectId. Nearby matches of any id count.
        /// </summary>
        private void TrySetMatchColor()
        {
            if (_power > 0)
            {
                _power--;

                if (_power == 0)
                {
                    id = _colors[Random.Range(0, _colors.Length)];
                    collectId = id;
                }
            }
        }

        /// <summary>
        /// Without force, nothing happens while power is above zero.
        /// </summary>
        private void TryCrush(bool force = false)
        {
            if(!force && _power > 0)
            {
                return;
            }
            CollectLevelLogic logic = SessionAssistant.logic;
            logic.Collect(new CollectItemData()
            {
                id = 56,
                item = _tr,
                bornPos = _tr.position,
                idSign = "Umbrella_" + id
            });
            DestroyChip();
        }
    }
}
