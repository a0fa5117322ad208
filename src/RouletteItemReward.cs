/*
 * Wraps a roulette item, looked up by id, and a child reward created from that item in the
 * constructor. Receiving and the analytics name are passed to the child, and the post action runs
 * on the child first and then on the item.
 */
using UnityEngine;

public class RouletteItemReward : BaseReward
{
    private RouletteItem _item;
    private BaseReward _childReward;

    public string ItemId { get; private set; }

    public RouletteItemReward(string itemId) : base(0, RewardType.RouletteItem)
    {
        ItemId = itemId;
        // The id must resolve to an item here, because CreateChildReward is called on it right
        // away.
        _item = GetRouletteItem();
        _childReward = _item.CreateChildReward();
    }

    public override string GetUIPrefabName()
    {
        return "rouletteitem";
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        _childReward.ReceiveReward(recieveData);
    }

    public override bool IsReceivableFromRoulette()
    {
        // The item is looked up again here instead of using the stored one. Both the item's
        // conditions and the child's roulette check must pass.
        return GetRouletteItem().CheckConditions() && _childReward.IsReceivableFromRoulette();
    }

    public override void DoPostAction()
    {
        _childReward.DoPostAction();
        _item.DoPostAction();
    }

    public Sprite GetUIRouletteSprite()
    {
        return GetRouletteItem().GetUIRouletteSprite();
    }

    private RouletteItem GetRouletteItem()
    {
        return ResourceManager.GetRouletteItemsCollections().GetItemById(ItemId);
    }

    public override string GetAnalyticsName()
    {
        return _childReward.GetAnalyticsName();
    }
}
