/// <summary>
/// Cut-scene part that keeps a started flag in the Started bit of the event save item. ApplyData
/// reads the bit and UpdateData writes it, each after the base class does its own work.
/// </summary>
public class StartCutScenePart : CutScenePart
{
    private bool _isStarted;

    public override void ApplyData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.ApplyData(specialEventSaveItem);

        _isStarted = specialEventSaveItem.CheckPartFlags(PartsFlags.Started);
    }

    public override void UpdateData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.UpdateData(specialEventSaveItem);

        specialEventSaveItem.SetPartFlags(PartsFlags.Started, _isStarted);
    }
}
