/*
 * Unlocks a character skin and records it in analytics as DressReward does, but without the
 * match-3 check. Instead, the magic-box update notice is sent in DoPostAction every time. A skin
 * the magic box cannot find is reported only in debug mode.
 */
using UnityEngine;

public class SimpleDressReward : BaseReward
{
    public string DressId { get; private set; }

    public SimpleDressReward(string dressId) : base(1, RewardType.Dress)
    {
        DressId = dressId;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        var skin = GameController.Instance.MagicBox.GetCharacterSkinById(DressId);
        if (skin != null)
        {
            skin.Locked = false;
            AnalyticsController.Instance.TrackChallangeSkinUnlocked(DressId);
        }
        else if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogErrorFormat("Reward is received but Skin id: {0} not found in character", DressId);
        }
    }

    public override bool IsReceivableFromDCh()
    {
        var animalSkinCollectionElement = GameController.Instance.MagicBox.GetCharacterSkinById(DressId);
        if (animalSkinCollectionElement == null)
        {
            return false;
        }
        return animalSkinCollectionElement.Locked;
    }

    public override bool IsReceivableFromRoulette()
    {
        var animalSkinCollectionElement = GameController.Instance.MagicBox.GetCharacterSkinById(DressId);
        // This agrees with the DCh check: the skin is offered only while it exists and is still
        // locked.
        return animalSkinCollectionElement != null && animalSkinCollectionElement.Locked;
    }

    public override string GetAnalyticsName()
    {
        return "skin_" + DressId;
    }

    public override void DoPostAction()
    {
        // This runs even when the skin was not found during ReceiveReward.
        UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs()
        {
            eventType = UIEventType.MagicBoxUpdated
        });

        Debug.LogError("MAGIC BOX HAS BEEN DISABLED");
    }
}
