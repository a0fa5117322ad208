/*
 * Builds an invitation campaign from JSON: an optional date window, a minimum level, a daily
 * reward frequency and reward tiers keyed by the number of invited users. IsAvailable combines the
 * date, level and daily-limit checks, and GetRewardList chooses the tier a friend count reaches.
 * Daily use comes from the stored InvitationHistory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Core;
using SimpleJSON;

public class InvitationRewardList
{
    public int Users
    {
        get;
        private set;
    }

    public RewardsList RewardsList
    {
        get;
        private set;
    }

    public InvitationRewardList(int users, RewardsList rewardsList)
    {
        Users = users;
        RewardsList = rewardsList;
    }
}

public class InvitationSettings
{
    /// <summary>
    /// The start and end strings must match this pattern exactly and are parsed with the en-US
    /// culture below.
    /// </summary>
    private const string DATE_STRING_FORMAT = "yyyy-MM-dd HH:mm";
    private static CultureInfo _enUS = new CultureInfo("en-US");

    public string Id { get; private set;}

    public int StartTime { get; private set; }

    public int EndTime { get; private set; }

    public int Frequency { get; private set; }

    public int Level { get; private set; }

    public List<InvitationRewardList> Rewards { get; private set; }

    public static InvitationSettings CreateByJson(JSONNode json)
    {
        var configuration = new InvitationSettings();

        configuration.Id = json["id"];
        DateTime parsedTime;
        // A missing or unparseable start or end leaves the field at 0, which CheckDate treats as
        // no bound.
        if (json["start"] != null)
        {
            if (DateTime.TryParseExact((string) json["start"], DATE_STRING_FORMAT, _enUS, DateTimeStyles.None,
                out parsedTime))
            {
                configuration.StartTime = DateTimeUtils.DateTimeToUnixTime(parsedTime);
            }
        }
        if (json["end"] != null)
        {
            if (DateTime.TryParseExact((string) json["end"], DATE_STRING_FORMAT, _enUS, DateTimeStyles.None,
                out parsedTime))
            {
                configuration.EndTime = DateTimeUtils.DateTimeToUnixTime(parsedTime);
            }
        }
        configuration.Frequency = json["frequency"].AsInt;
        configuration.Level = json["level"].AsInt;
        configuration.Rewards = new List<InvitationRewardList>();
        for (var i = 0; i < json["rewards"].Count; i++)
        {
            var users = json["rewards"][i]["users"].AsInt;
            // Each rewards entry pairs a users threshold with its list array.
            var rewardsList = new RewardsList(json["rewards"][i]["list"].AsArray, "reward");
            configuration.Rewards.Add(new InvitationRewardList(users, rewardsList));
        }

        return configuration;
    }

    public bool IsAvailable()
    {
        if (!CheckDate())
        {
            return false;
        }

        if (!CheckLevel())
        {
            return false;
        }

        // This check runs last; it asks InvitationHistory for the day count, which may reset an
        // expired window.
        if (!CheckDailyLimit())
        {
            return false;
        }

        return true;
    }

    public RewardsList GetRewardList(int friendsAmount)
    {
        InvitationRewardList rewardList = null;
        var maximumUsers = 0;
        foreach (var reward in Rewards)
        {
            // Picks the highest threshold not above friendsAmount: tiers 1, 3 and 5 with 4 friends
            // give 3. A tier with Users 0 never matches, and among equal thresholds the first one
            // wins.
            if (reward.Users > maximumUsers && friendsAmount >= reward.Users)
            {
                maximumUsers = reward.Users;
                rewardList = reward;
            }
        }
        // Returns null when no tier is reached.
        return rewardList == null ? null : rewardList.RewardsList;
    }

    private bool CheckDate()
    {
        // Both bounds are exclusive against the current time.
        return (StartTime <= 0 || StartTime < DateTimeUtils.GetCurrentTime()) && (EndTime <= 0 || EndTime > DateTimeUtils.GetCurrentTime());
    }

    private bool CheckLevel()
    {
        // A level of 0 or below means there is no level requirement.
        return Level <= 0 || StorageController.Instance.Progress.Match3Level >= Level;
    }

    private bool CheckDailyLimit()
    {
        if (Frequency == 0) //infinity frequency
        {
            return true; //ignore limit
        }

        var history = StorageController.Instance.InvitationHistory;
        var actualRewardDayCount = history.GetActualRewardDayCount();

        return actualRewardDayCount < Frequency; //check max daily rewarded times            
    }
}
