using System.Collections.Generic;

namespace M3Creator
{
    /// <summary>
    /// The chip of a cell, with the abilities that sit on it (one per ability id).
    /// </summary>
    public class BaseChip : BaseTile
    {
        public Dictionary<int, BaseAbility> abilities = new Dictionary<int, BaseAbility>();

        public BaseAbility GetAbilityById(int abilityId)
        {
            BaseAbility ability;
            return abilities.TryGetValue(abilityId, out ability) ? ability : null;
        }

        /// <summary>
        /// A copy of the prototype replaces the chip's ability of the same id.
        /// </summary>
        public BaseAbility AddAbility(BaseAbility origin)
        {
            BaseAbility old = GetAbilityById(origin.id);
            if (old != null)
            {
                Destroy(old.gameObject);
            }
            return abilities[origin.id] = Spawn(origin, transform);
        }
    }
}
