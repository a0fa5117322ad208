/*
 * Holds the chip ids the slot generator can spawn, each with a weight, and picks one at random.
 * Main weights are normalised into cumulative borders ending at 1, so each chance is weight over
 * sum. Extra weights act as percentages of one roll, tried first, with a fresh roll on the main
 * table when none matches. Each add or remove rebuilds borders via Update, and all state is
 * static, shared by every caller until Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public static class ChipSet
    {
        private static List<Probability> chipsProbability = new List<Probability>();
        private static List<Probability> extraChipsProbability = new List<Probability>();

        /// <summary>
        /// Tracks whether the extra table has entries and gates every extra-table lookup.
        /// </summary>
        private static bool hasExtraChips;

        public static void AddChip(int num, int probability)
        {
            var prob = chipsProbability.Find(x => x.num == num);
            // Adding an existing id replaces its weight rather than adding a duplicate.
            if (prob == null) chipsProbability.Add(new Probability { num = num, probability = probability });
            else prob.probability = probability;

            Update();
        }

        public static void AddExtraChip(int num, int probability)
        {
            var prob = extraChipsProbability.Find(x => x.num == num);
            if (prob == null) extraChipsProbability.Add(new Probability { num = num, probability = probability });
            else prob.probability = probability;

            hasExtraChips = true;
            Update();
        }

        public static void RemoveExtraChip(int num)
        {
            var prob = extraChipsProbability.Find(x => x.num == num);
            if (prob != null)
            {
                extraChipsProbability.Remove(prob);
                hasExtraChips = extraChipsProbability.Count > 0;
            }

            Update();
        }

        public static void RemoveChip(int num)
        {
            // The extra table is searched only when the id is not in the main table.
            var prob = chipsProbability.Find(x => x.num == num);
            if (prob != null) chipsProbability.Remove(prob);
            else
            {
                prob = extraChipsProbability.Find(x => x.num == num);
                if (prob != null)
                {
                    extraChipsProbability.Remove(prob);
                    hasExtraChips = extraChipsProbability.Count > 0;
                }
            }

            Update();
        }

        public static bool HasChip(int num)
        {
            return chipsProbability.Exists(x => x.num == num) || (hasExtraChips && extraChipsProbability.Exists(x => x.num == num));
        }

        public static bool HasExtraChip(int num)
        {
            return hasExtraChips && extraChipsProbability.Exists(x => x.num == num);
        }

        public static int GetChipProbability(int num)
        {
            var prob = chipsProbability.Find(x => x.num == num);
            if (prob == null && hasExtraChips) prob = extraChipsProbability.Find(x => x.num == num);

            // Returns -1 when the id is in neither table.
            return prob != null ? prob.probability : -1;
        }

        public static void Clear()
        {
            chipsProbability.Clear();
            extraChipsProbability.Clear();
            hasExtraChips = false;
        }

        public static int GetRandomChipId()
        {
            var t = UnityEngine.Random.value;
            if (hasExtraChips)
            {
                for (int i = 0; i < extraChipsProbability.Count; i++)
                {
                    // Extra borders are cumulative percentages, e.g. weights 10 and 20 give 0.1
                    // and 0.3, so a roll above 0.3 misses them and a new roll goes to the main
                    // table.
                    if (extraChipsProbability[i].border >= t)
                        return extraChipsProbability[i].num;
                }

                t = UnityEngine.Random.value;
            }

            for (int i = 0; i < chipsProbability.Count; i++)
            {
                if (chipsProbability[i].border >= t)
                    return chipsProbability[i].num;
            }

            // Reached when no border reaches the roll, as with an empty main table.
            return 0;
        }

        /// <summary>
        /// Same pick as GetRandomChipId but on the main table only, ignoring extra chips.
        /// </summary>
        public static int GetRandomLizardId()
        {
            var t = UnityEngine.Random.value;
            for (int i = 0; i < chipsProbability.Count; i++)
            {
                if (chipsProbability[i].border >= t)
                    return chipsProbability[i].num;
            }

            return 0;
        }

        private static void Update()
        {
            var sum = 0f;
            foreach (var c in chipsProbability)
            {
                // Non-positive weights are rewritten to 100 in place, so weight 0 means the
                // default weight.
                if (c.probability <= 0) c.probability = 100;
                sum += c.probability;
            }

            var start = 0f;
            foreach (var c in chipsProbability)
            {
                // E.g. weights 100, 100, 50 give sum 250 and borders 0.4, 0.8, 1.0.
                start += c.probability / sum;
                c.border = start;
            }

            if (hasExtraChips)
            {
                if (extraChipsProbability.Count > 1)
                    extraChipsProbability.Sort((a, b) => a.probability - b.probability);

                start = 0f;
                foreach (var c in extraChipsProbability)
                {
                    start += c.probability / 100f;
                    c.border = start;
                }
            }
        }

        private class Probability
        {
            public int num;
            public int probability;
            public float border;
        }
    }
}
