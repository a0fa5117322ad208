/*
 * Lets this substrate collect the juice chip on its slot, but only while the level's collecting
 * targets include an entry whose id is the jam chip type. The check runs once for each matching
 * entry in that list.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Collector : Substrate
    {
        public void TryCollectTarget()
        {
            if (SessionAssistant.logic.Collecting != null)
            {
                for (int i = 0; i < SessionAssistant.logic.Collecting.Length; i++)
                {
                    CollectLevelLogic.CollectingProgressData progressData = SessionAssistant.logic.Collecting[i];
                    if ((progressData != null) && (progressData.id == (int)ChipType.Jam))
                    {
                        Juice juiceChip = slot.GetChip<Juice>();
                        // The chip must have no ability, must not be moving, and must sit exactly
                        // on its slot's position. A chip that is still sliding in or is covered is
                        // left alone.
                        if (juiceChip && juiceChip.GetFirstAbility() == null && !juiceChip.move && juiceChip.parentSlot.transform.position == juiceChip.transform.position)
                        {
                            juiceChip.CollectJuice();
                        }
                    }
                }
            }
        }
    }
}
