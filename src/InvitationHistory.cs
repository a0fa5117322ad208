/*
 * Persists a player's invitation state through explicitly named serialized members: friends
 * invited, the inviter's social id, and a one-day reward window made of a start time and a count.
 * InvitationSettings reads the count through GetActualRewardDayCount to enforce its daily limit.
 */
using GameDevWare.Serialization;
using UnityEngine;

[TypeSerializer(typeof(InvitationHistorySerializer))]
public class InvitationHistory
{
    [ExtendedDataMember("f", DataMemberSerializationOptions.ExplicitUse)]
    public int FriendsInvited { get; set; }    

    [ExtendedDataMember("si", DataMemberSerializationOptions.ExplicitUse)]
    public string InviterSocialId { get; set; }
        
    [ExtendedDataMember("rdst", DataMemberSerializationOptions.ExplicitUse)]
    public int RewardDayStartTime { get; set; }
    
    [ExtendedDataMember("rdc", DataMemberSerializationOptions.ExplicitUse)]
    public int RewardDayCount { get; set; }        
    
    [ExtendedDataMember("afi", DataMemberSerializationOptions.ExplicitUse)]
    public bool AllFriendsInvited { get; set; }

    public void AddInviteFriends(int amount)
    {
        var oldAmount = FriendsInvited;
        FriendsInvited += amount;
        // Analytics receives both the old and new totals; tracking is skipped when no analytics
        // instance exists.
        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackNewFriendsInvited(oldAmount, FriendsInvited);
        }
    }
    
    public void UpdateFBInviterId()
    {
        if (string.IsNullOrEmpty(InviterSocialId))
        {
            InviterSocialId = SocialController.Instance.FriendsPlatform.GetFBInviterId();
            if (!string.IsNullOrEmpty(InviterSocialId))
            {
                Debug.Log($"Update inviter social id = {InviterSocialId}");
            }
        }
    }

    public void StoreInvitationReward()
    {
        // Only the first reward of a window stamps the start time.
        if (RewardDayCount == 0)
        {
            RewardDayStartTime = DateTimeUtils.GetCurrentTime();
        }
        RewardDayCount++;
    }

    public int GetActualRewardDayCount()
    {
        // Once more than 86400 seconds have passed since the window started, both fields reset, so
        // this getter also writes state.
        if (DateTimeUtils.GetCurrentTime() > RewardDayStartTime + 86400)
        {
            RewardDayStartTime = 0;
            RewardDayCount = 0;
        }
        return RewardDayCount;
    }
}
