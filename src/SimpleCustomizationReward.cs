/// <summary>
/// Buys and applies a building skin with no match-3 deferral. The skin is looked up first in
/// SkinOptions and then in SkinProgress, marked purchased and applied, and DoPostAction applies it
/// again using the same lookup. The two eligibility checks differ only in how they test the
/// building, and both look only in SkinOptions, so a skin kept only in SkinProgress is never
/// offered but can still be received.
/// </summary>
public class SimpleCustomizationReward : BaseReward
{
    public string ObjectId { get; private set; }
    public string SkinId { get; private set; }

    public SimpleCustomizationReward(string objectId, string skinId) : base(1, RewardType.BuildingCustomization)
    {
        ObjectId = objectId;
        SkinId = skinId;
    }

    public override bool IsReceivableFromDCh()
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        // This check refuses a building still in its default state, whereas the roulette check
        // refuses a building that is not customizable.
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

    public override bool IsReceivableFromRoulette()
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        if (building == null || !building.IsCustomizable())
        {
            return false;
        }
        if (!building.SkinOptions.ContainsKey(SkinId))
        {
            return false;
        }
        return !building.SkinOptions[SkinId].Purchased;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default)
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        // A null or empty skin id grants nothing and marks nothing as purchased.
        if (building != null && !string.IsNullOrEmpty(SkinId))
        {
            if (building.SkinOptions.ContainsKey(SkinId))
            {
                building.SkinOptions[SkinId].Purchased = true;
                building.TryUpdateCustomization(building.SkinOptions[SkinId]);
            }
            else if (building.SkinProgress.ContainsKey(SkinId))
            {
                building.SkinProgress[SkinId].Purchased = true;
                building.TryUpdateCustomization(building.SkinProgress[SkinId]);
            }
        }
    }

    public override string GetAnalyticsName()
    {
        return string.Format("customization_{0}_{1}", ObjectId, SkinId);
    }

    public override void DoPostAction()
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        if (building != null)
        {
            // The skin is looked up as ReceiveReward does: SkinOptions first, then SkinProgress.
            if (building.SkinOptions.ContainsKey(SkinId))
                building.TryUpdateCustomization(building.SkinOptions[SkinId]);
            else if (building.SkinProgress.ContainsKey(SkinId))
                building.TryUpdateCustomization(building.SkinProgress[SkinId]);
        }
    }
}
