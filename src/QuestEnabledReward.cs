using UnityEngine;

/// <summary>
/// Receiving only queues a RunZeroQuestsGameEvent for the garden scene. The quest id appears only
/// in the log line and in the analytics name, which is "quest_" followed by the id.
/// </summary>
public class QuestEnabledReward : BaseReward
{
    public string QuestId { get; private set; }

    public QuestEnabledReward(string questId)
    {
        QuestId = questId;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        Debug.LogError("Enqueue run zero quest from quest enabled reward " + QuestId);
        GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new RunZeroQuestsGameEvent());
    }

    public override string GetAnalyticsName()
    {
        return string.Format("quest_{0}", QuestId);
    }
}
