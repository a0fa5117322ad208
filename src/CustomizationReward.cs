/// <summary>
/// Marks one skin option of a building as purchased and applies it to the building. In match-3 mode
/// the visual update waits until the garden loads. It is eligible only when the building exists, is
/// past its default state, and has that skin option still unpurchased.
/// </summary>
public class CustomizationReward : BaseReward
{
    public string ObjectId { get; private set; }
    public string SkinId { get; private set; }

    public CustomizationReward(string objectId, string skinId)
    {
        ObjectId = objectId;
        SkinId = skinId;
    }

    public override bool IsReceivableFromDCh()
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        // A missing building, or one still in its default state, is never offered.
        if (building == null || building.IsDefaultState())
        {
            return false;
        }
        if (!building.SkinOptions.ContainsKey(SkinId))
        {
            return false;
        }
        return !building.SkinOptions[SkinId].Purchased;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        if (building != null && building.SkinOptions.ContainsKey(SkinId))
        {
            // Purchased is set at once even in match-3 mode, so the flag is already set before the
            // deferred visual update runs.
            building.SkinOptions[SkinId].Purchased = true;
            if (GameController.Instance.isMatch3Mode)
            {
                // The closure captures this building instance and applies the skin to it when the
                // garden loads.
                GameController.Instance.AddActionOnGardenLoad(() =>
                {
                    ApplyReward(building);
                });
            }
            else
            {
                ApplyReward(building);
            }
        }
    }

    public override string GetAnalyticsName()
    {
        return string.Format("customization_{0}_{1}", ObjectId, SkinId);
    }

    private void ApplyReward(Building building)
    {
        building.TryUpdateCustomization(building.SkinOptions[SkinId]);
    }
}
