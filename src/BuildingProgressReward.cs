/// <summary>
/// Reward with amount 1 and type BuildingProgress that advances the named building toward the given
/// skin through the locations controller. Roulette eligibility and the analytics name use the same
/// object and skin ids.
/// </summary>
public class BuildingProgressReward : BaseReward
{
    public string ObjectId { get; private set; }
    public string SkinId { get; private set; }

    public BuildingProgressReward(string objectId, string skinId) : base(1, RewardType.BuildingProgress)
    {
        ObjectId = objectId;
        SkinId = skinId;
    }

    public override bool IsReceivableFromRoulette()
    {
        var building = GameController.Instance.Locations.GetBuildingByName(ObjectId);
        // Only the building's presence is checked, so the skin id plays no part in eligibility.
        return building != null;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        GameController.Instance.Locations.ProgressBuilding(ObjectId, SkinId);
    }

    public override string GetAnalyticsName()
    {
        return string.Format("building_progress_{0}_{1}", ObjectId, SkinId);
    }
}
