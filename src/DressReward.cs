/*
 * Unlocks a character skin from the magic box and records the unlock in analytics; a missing skin
 * only logs an error, and only in debug mode. Both eligibility checks pass only while the skin
 * exists and is still locked. In match-3 mode it also queues a magic-box update notice for when
 * the garden loads.
 */
using UnityEngine;

public class DressReward : BaseReward
{
    public string DressId { get; private set; }

    public DressReward(string dressId) : base(1, RewardType.Dress)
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
        // This check runs whether or not the skin was found above.
        if (GameController.Instance.isMatch3Mode)
        {
            GameController.Instance.AddActionOnGardenLoad(OpenMagicBox);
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
        return animalSkinCollectionElement != null && animalSkinCollectionElement.Locked;
    }

    public override string GetAnalyticsName()
    {
        // Gives the same text as SimpleDressReward: "skin_" followed by the id.
        return string.Format("skin_{0}", DressId);
    }

    /// <summary>
    /// Called only through AddActionOnGardenLoad in ReceiveReward.
    /// </summary>
    private void OpenMagicBox()
    {
        UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs()
        {
            eventType = UIEventType.MagicBoxUpdated
        });


        Debug.LogError("MAGIC BOX HAS BEEN DISABLED");
    }
}
