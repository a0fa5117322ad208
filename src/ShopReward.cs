using UnityEngine;

/// <summary>
/// Unlocks a shop lot in two steps: silently on grant, then completed in the post action.
/// </summary>
public class ShopReward : BaseReward
{
    private string _lotId;

    public ShopReward(string lotId) : base(0, RewardType.ShopItem)
    {
        _lotId = lotId;
    }

    public Sprite GetUISprite()
    {
        var el = MonoSingleton<GameController>.Instance.MagicBox.GetShopElementById(_lotId);
        if (el == null)
        {
            // A missing element gives no sprite rather than an error.
            return null;
        }
        return el.Sprite;
    }

    public override string GetAnalyticsName()
    {
        return string.Format("shop_{0}", _lotId);
    }

    public override string GetUIPrefabName()
    {
        return "shopitem";
    }

    public override bool IsReceivableFromRoulette()
    {
        var el = MonoSingleton<GameController>.Instance.MagicBox.GetShopElementById(_lotId);
        if (el == null)
        {
            // A missing lot is logged and never offered.
            Debug.LogErrorFormat("Shop Element with id {0} has not been found", _lotId);
            return false;
        }
        return el.CanReceiveAsReward();
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default)
    {
        MonoSingleton<GameController>.Instance.MyShop.UnlockLotSilent(_lotId);


        ShopElement el = MonoSingleton<GameController>.Instance.MagicBox.GetShopElementById(_lotId);

        // Tracking is skipped when the element is missing or analytics is absent.
        if (el != null && MonoSingleton<AnalyticsController>.HasInstance)
        {
            var sourceParams = new SourceParameters()
            {
                sourceId = "reward",
                sourceTypeId = recieveData.sourceTypeId ?? "none",
            };

            MonoSingleton<AnalyticsController>.Instance.TrackCustomizeLocation(el, sourceParams, 0);
        }
    }

    public override void DoPostAction()
    {
        // Must follow ReceiveReward, which did the silent unlock.
        MonoSingleton<GameController>.Instance.MyShop.UnlockLotComplete(_lotId);
    }
}
