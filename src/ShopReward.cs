/*
 * Unlocks a shop lot in two steps. ReceiveReward unlocks it silently and tracks a location
 * customization in analytics, and DoPostAction completes the unlock. Roulette eligibility comes
 * from the shop element's own CanReceiveAsReward, and the UI sprite comes from the same element.
 */
using UnityEngine;

public class ShopReward : BaseReward
{
    private string _lotId;

    public ShopReward(string lotId) : base(0, RewardType.ShopItem)
    {
        _lotId = lotId;
    }

    public Sprite GetUISprite()
    {
        var el = GameController.Instance.MagicBox.GetShopElementById(_lotId);
        if (el == null)
        {
            // Returns null when the magic box does not know the lot id.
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
        var el = GameController.Instance.MagicBox.GetShopElementById(_lotId);
        if (el == null)
        {
            Debug.LogErrorFormat("Shop Element with id {0} has not been found", _lotId);
            return false;
        }
        return el.CanReceiveAsReward();
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default)
    {
        GameController.Instance.MyShop.UnlockLotSilent(_lotId);


        ShopElement el = GameController.Instance.MagicBox.GetShopElementById(_lotId);

        // Tracking is skipped when the element is missing or when no analytics instance exists;
        // the unlock above still happens.
        if (el != null && AnalyticsController.HasInstance)
        {
            // sourceTypeId falls back to "none", for example when ReceiveAllRewards was called
            // without a source id.
            var sourceParams = new SourceParameters()
            {
                sourceId = "reward",
                sourceTypeId = recieveData.sourceTypeId ?? "none",
            };

            AnalyticsController.Instance.TrackCustomizeLocation(el, sourceParams, 0);
        }
    }

    public override void DoPostAction()
    {
        GameController.Instance.MyShop.UnlockLotComplete(_lotId);
    }
}
