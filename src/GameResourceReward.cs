/*
 * Adds an amount of one game-resource type to the saved resource store. The caller supplies the
 * reward type separately, so this one class serves several reward types.
 */
using Assets.Scripts.Core;

public class GameResourceReward : BaseReward
{
    private GameResourceType _type;

    public GameResourceReward(GameResourceType type, RewardType rewardType, int amount) : base(amount, rewardType)
    {
        _type = type;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        StorageController.Instance.SavesData.GR.AddResources(_type, GetAmount());
    }

    public override string GetAnalyticsName()
    {
        return string.Format("game_resource_{0}", _type.ToString().ToLower());
    }
}
