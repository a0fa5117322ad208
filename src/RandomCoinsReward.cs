/*
 * Grants a random number of coins between the mincoins and maxcoins values read from XML. It
 * stores the last count so that GetReceivedCoinsValue reports what was actually given; the base
 * amount is not used.
 */
using System;

public class RandomCoinsReward : BaseReward
{
    private int _minCoins;
    private int _maxCoins;
    private int _lastCoinsReceived;

    public RandomCoinsReward(int amount) : base(amount, RewardType.RandomCoins)
    {
    }

    public override string ToString()
    {
        return "RandomCoinsReward";
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        // Integer Range excludes its upper bound, so the +1 lets maxcoins be drawn; 10 and 20 give
        // any value from 10 through 20.
        int coins = UnityEngine.Random.Range(_minCoins, _maxCoins + 1);
        GameController.Instance.AddCoins(coins, false, false, true);
        _lastCoinsReceived = coins;
    }

    public override bool ReadAdditionalParamsFromXml(System.Xml.XmlReader subtree)
    {
        // A missing attribute gives null, which Convert.ToInt32 turns into 0.
        _minCoins = Convert.ToInt32(subtree.GetAttribute("mincoins"));
        _maxCoins = Convert.ToInt32(subtree.GetAttribute("maxcoins"));
        return base.ReadAdditionalParamsFromXml(subtree);
    }

    public override int GetReceivedCoinsValue()
    {
        return _lastCoinsReceived;
    }

    public override string GetAnalyticsName()
    {
        return "coins";
    }
}
