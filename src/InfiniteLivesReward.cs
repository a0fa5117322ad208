/*
 * The amount is a number of minutes of infinite lives. Receiving passes it to the game controller,
 * the UI text shows it as hours and minutes, and the post action runs the infinite_lives FUE
 * conditions with the same minutes.
 */
using UnityEngine;

public class InfiniteLivesReward : BaseReward
{
    public InfiniteLivesReward(int minutes) : base(minutes, RewardType.InfiniteLives)
    {
    }

    public override string GetUIPrefabName()
    {
        return "InfiniteLives";
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        GameController.Instance.AddHoursNotLoseHearts(GetAmount(), 60);
    }

    public override string GetUIText()
    {
        var ts = new System.TimeSpan(0, GetAmount(), 0);
        var hours = Mathf.FloorToInt((float)ts.TotalHours);
        // For 45 minutes, hours is 0 and the minutes-only format is used. For 90, hours is 1 and
        // Minutes is 30, so the hours-and-minutes format is used. For 120, hours is 2 and Minutes
        // is 0, so the hours-only format is used.
        if (hours == 0)
        {
            return string.Format(Language.Get("TimerFormat.MinutesOnly", "Common"), ts.Minutes);
        }
        if (ts.Minutes > 0)
        {
            return string.Format(Language.Get("TimerFormat.Hours", "Common"), hours, ts.Minutes);
        }
        return string.Format(Language.Get("TimerFormat.HoursOnly", "Common"), hours);
    }

    public override void DoPostAction()
    {
        GameController.Instance.FUE.TryShowFUEConditionsByName("infinite_lives", false, new InfiniteLivesFUEParams()
        {
            Minutes = _amount
        });
    }

    public override string GetAnalyticsName()
    {
        return "infinite_lives";
    }

    public override string GetFullAnalyticsName()
    {
        // For example, 30 minutes gives "infinite_lives_30m".
        return string.Format("{0}_{1}m", GetAnalyticsName(), _amount);
    }
}
