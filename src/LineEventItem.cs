/*
 * Special event that stays available only until its LineEventPart reports completion; it expects
 * such a part, since GetPart returns null without one.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SpecialEvent/LineEventItem")]
public class LineEventItem : SpecialEventItem
{
    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);
    }

    public override bool IsAvailable()
    {
        if (!base.IsAvailable())
            return false;

        LineEventPart part = GetPart<LineEventPart>();

        return !part.IsCompleted();
    }
}
