/*
 * Spawns a random chip into its slot when the session allows gravity and the slot is empty, not
 * gravity-locked and not waiting for a chip. It spawns at most once per 0.15 seconds, after giving
 * GenerationHandler subscribers a chance first.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    public class SlotGenerator : MonoBehaviour
    {
        public static Action<SlotGenerator> GenerationHandler;
        public static Action<SlotGenerator> OnChipGenerated;

        public Slot slot;

        /// <summary>
        /// Starting at -10 means the first eligible frame is not held back by the delay.
        /// </summary>
        float lastTime = -10;

        private float delay = 0.15f;

        public void Initialize(Slot sl)
        {
            slot = sl;
        }

        private void Update()
        {
            if (!SessionAssistant.Instance.CanISolveGravity())
                return;

            if (slot.GetChip() || slot.LockGravity || slot.waitChip)
            {
                return;
            }

            if ((lastTime + delay) > Time.time)
                return;

            lastTime = Time.time;

            if (GenerationHandler != null)
            {
                GenerationHandler(this);
            }

            // If a GenerationHandler subscriber filled the slot or set waitChip, random generation
            // is skipped.
            if (slot.GetChip() || slot.waitChip)
                return;

            FieldAssistant.Instance.GetNewRandomChip(slot);

            AudioAssistant.Instance.Shot("tile_fruit_fall");

            if (OnChipGenerated != null)
            {
                OnChipGenerated(this);
            }

        }
    }
}
