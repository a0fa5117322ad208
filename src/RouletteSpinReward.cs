/// <summary>
/// Grants a free spin on the roulette named by its id and passes along the reward source type. The
/// UI prefab name and the analytics name both include that id, and the full analytics name is the
/// same as the short one.
/// </summary>
public class RouletteSpinReward : BaseReward
{
    public string RouletteId { get; private set; }

    public RouletteSpinReward(string pRouletteId) : base(0, RewardType.RouletteSpin)
    {
        RouletteId = pRouletteId;
    }

    public override string GetUIPrefabName()
    {
        return "RouletteSpin_" + RouletteId;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default)
    {
        GameController.Instance.Roulette.AddFreeSpin(RouletteId, recieveData.type);
    }

    public override string GetAnalyticsName()
    {
        return $"roulette_{RouletteId}";
    }

    public override string GetFullAnalyticsName()
    {
        return GetAnalyticsName();
    }
}
