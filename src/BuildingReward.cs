/// <summary>
/// Unlocks a plant element from the magic box into the plantation, tells open windows that the
/// magic box changed, and queues a zero-quests run for the garden scene. It is eligible for
/// IsReceivableFromDCh only while that element exists and is still locked.
/// </summary>
public class BuildingReward : BaseReward
{
    public string BuildingId { get; private set; }

    public BuildingReward(string buildingId)
    {
        BuildingId = buildingId;
    }

    public override bool IsReceivableFromDCh()
    {
        var plantElement = GameController.Instance.MagicBox.GetPlantElementByName(BuildingId);
        if (plantElement == null)
        {
            return false;
        }
        // An element that is already unlocked yields false.
        return plantElement.Locked;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        var plantElement = GameController.Instance.MagicBox.GetPlantElementByName(BuildingId);

        GameController.Instance.Plantation.UnlockPlantation(plantElement);


        UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs()
        {
            eventType = UIEventType.MagicBoxUpdated
        });

        // The event is queued last, after the unlock and the UI notice.
        GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new RunZeroQuestsGameEvent());
    }

    public override string GetAnalyticsName()
    {
        return $"building_{BuildingId}";
    }

    /// <summary>
    /// Shared under the PlantUnlocked type and keyed by the building id.
    /// </summary>
    public override SocialShareData GetSocialShareData()
    {
        return new SocialShareData(SocialShareType.PlantUnlocked, BuildingId);
    }
}
