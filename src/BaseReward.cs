/*
 * Base for all rewards. It holds an amount and a RewardType and supplies defaults that subclasses
 * override for UI prefab names, coin value, analytics names and where a reward may be granted.
 * CreateRewardByType maps a RewardType to a concrete reward. CreateRewardByRewardData handles
 * roulette and shop ids first and falls back to CreateRewardByType for other types. Callers apply
 * a reward by calling ReceiveReward.
 */
using System.Xml;

public abstract class BaseReward
{
    protected int _amount;
    protected RewardType _rewardType;

    /// <summary>
    /// Parameterless construction gives zero coins.
    /// </summary>
    public BaseReward() : this(0, RewardType.Coins) { }
    public BaseReward(int amount, RewardType rewardType)
    {
        _amount = amount;
        _rewardType = rewardType;
    }

    public override string ToString()
    {
        return "BaseReward";
    }

    public int GetAmount()
    {
        return _amount;
    }

    public RewardType GetRewardType()
    {
        return _rewardType;
    }

    /// <summary>
    /// Default is 0; subclasses such as BoosterReward compute their own coin value.
    /// </summary>
    public virtual int GetCoinsValue()
    {
        return 0;
    }

    public virtual int GetReceivedCoinsValue() { return 0; }

    public virtual bool IsReceivableFromRoulette()
    {
        return true;
    }

    public virtual void DoPostAction()
    {
    }

    public abstract void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData));

    public virtual string GetUIPrefabName() { return string.Empty; }

    /// <summary>
    /// Animal reads only objName, Dress reads only additionalField, and PetSkin, BuildingProgress
    /// and BuildingCustomization read both; every other type uses only the amount.
    /// </summary>
    public static BaseReward CreateRewardByType(RewardType rewardType, int amount, string objName = null, string additionalField = null)
    {
        switch (rewardType)
        {
            case RewardType.Coins:
                return new CoinsReward(amount);

            case RewardType.BoosterBroom:
                return new BoosterReward(BoosterType.Broom, RewardType.BoosterBroom, amount);

            case RewardType.BoosterDoubleIcecream:
                return new BoosterReward(BoosterType.DoubleIcecream, RewardType.BoosterDoubleIcecream, amount);

            case RewardType.BoosterMixAndDouble:
                return new BoosterReward(BoosterType.MixAndDouble, RewardType.BoosterMixAndDouble, amount);

            case RewardType.BoosterTripleAndDouble:
                return new BoosterReward(BoosterType.TripleAndDouble, RewardType.BoosterTripleAndDouble, amount);

            case RewardType.BoosterSwap:
                return new BoosterReward(BoosterType.Swap, RewardType.BoosterSwap, amount);

            case RewardType.BoosterIcecreamBox:
                return new BoosterReward(BoosterType.IcecreamBox, RewardType.BoosterIcecreamBox, amount);

            case RewardType.BoosterDeprecated:
                return new BoosterReward(BoosterType.Deprecated, RewardType.BoosterDeprecated, amount);

            case RewardType.LivesRefill:
                return new LivesRefillReward(amount);

            case RewardType.OneLiveRefill:
                return new OneLiveRefillReward(amount);

            case RewardType.RandomCoins:
                return new RandomCoinsReward(amount);

            case RewardType.InfiniteLives:
                return new InfiniteLivesReward(amount);

            case RewardType.Keys:
                return new KeysReward(amount);

            case RewardType.Frendies:
                return new FrendiesReward(amount);

            case RewardType.Animal:
                return new AnimalReward(objName);

            case RewardType.Dress:
                return new SimpleDressReward(additionalField);

            case RewardType.PetSkin:
                return new PetSkinReward(objName, additionalField);

            case RewardType.BuildingProgress:
                return new BuildingProgressReward(objName, additionalField);
            
            case RewardType.BuildingCustomization:
                return new SimpleCustomizationReward(objName, additionalField);
        }

        // Any type without a case, such as RouletteSpin or ShopItem, falls back to coins of the
        // same amount; for example, CreateRewardByType(RewardType.ShopItem, 5) gives a 5-coin
        // reward.
        return new CoinsReward(amount);
    }

    public static BaseReward CreateRewardByRewardData(RewardData rd)
    {
        switch(rd.type)
        {
            // These three types carry an item id instead of an amount. All other types go through
            // CreateRewardByType without objName or additionalField, so an Animal reward built
            // here has a null id.
            case RewardType.RouletteSpin:
                return new RouletteSpinReward(rd.itemId);
            case RewardType.RouletteItem:
                return new RouletteItemReward(rd.itemId);
            case RewardType.ShopItem:
                return new ShopReward(rd.itemId);
            default:
                return CreateRewardByType(rd.type, rd.amount);
        }
    }

    public virtual string GetUIPrefabNameSpecialOffers()
    {
        return GetUIPrefabName();
    }

    public virtual string GetUIText()
    {
        // An amount of 0 or 1 shows no number: 1 gives "" and 3 gives "3".
        return _amount <= 1 ? string.Empty : _amount.ToString();
    }

    /// <summary>
    /// The base reads nothing and reports success.
    /// </summary>
    public virtual bool ReadAdditionalParamsFromXml(XmlReader subtree)
    {
        return true;
    }

    public virtual bool IsReceivableFromDCh()
    {
        return true;
    }

    public virtual string GetUITextForFriendInvitation()
    {
        return GetUIText();
    }

    public abstract string GetAnalyticsName();

    /// <summary>
    /// A positive amount is appended, so a broom booster with amount 2 gives "booster_broom_2";
    /// zero or a negative amount gives the bare name.
    /// </summary>
    public virtual string GetFullAnalyticsName()
    {
        if (_amount > 0)
        {
            return string.Format("{0}_{1}", GetAnalyticsName(), _amount);
        }
        else
        {
            return GetAnalyticsName();
        }
    }

    /// <summary>
    /// A reward is not shareable unless a subclass overrides this.
    /// </summary>
    public virtual SocialShareData GetSocialShareData()
    {
        return SocialShareData.NOT_SHAREABLE;
    }
}
