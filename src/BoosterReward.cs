/// <summary>
/// Reward that grants a number of one booster type through GameController.AddBooster. The booster
/// type also sets its names: the lower-cased type is the UI prefab name, and "booster_" followed by
/// it is both the special-offer prefab name and the analytics name. Coin value is the amount times
/// the booster price from game settings, so 3 boosters at 50 each give 150. For friend invitations,
/// an amount above 1 gets an "x" suffix, as in "3x", and 0 or 1 stays empty.
/// </summary>
public class BoosterReward : BaseReward
{
    private BoosterType _boosterType;

    public BoosterReward(BoosterType boosterType, RewardType rewardType, int amount) : base(amount, rewardType)
    {
        _boosterType = boosterType;
    }

    public BoosterType GetBoosterType()
    {
        return _boosterType;
    }

    public override string ToString()
    {
        return "BoosterReward";
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        GameController.Instance.AddBooster(_boosterType, _amount);
    }

    public override string GetUIPrefabName()
    {
        return _boosterType.ToString().ToLower();
    }

    public override string GetUIPrefabNameSpecialOffers()
    {
        return "booster_" + _boosterType.ToString().ToLower();
    }

    public override int GetCoinsValue()
    {
        return _amount * ResourceManager.GetGameSettings().GetBoosterPrice(_boosterType);
    }

    public override string GetUITextForFriendInvitation()
    {
        string uiTxt = base.GetUITextForFriendInvitation();
        return !string.IsNullOrEmpty(uiTxt) ? uiTxt + "x" : string.Empty;
    }

    public override string GetAnalyticsName()
    {
        return string.Format("booster_{0}", _boosterType.ToString().ToLower());
    }
}
