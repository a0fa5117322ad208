/*
 * Special event whose game event handling is the same as SpecialEventItem's.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SpecialEvent/RewardForNLevelsEventItem")]
public class RewardForNLevelsEventItem : SpecialEventItem
{
    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);
    }
}
