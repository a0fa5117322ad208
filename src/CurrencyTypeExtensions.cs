/*
 * Maps a currency string from data to a CurrencyType without regard to case, so "COINS" gives
 * GameMoney.
 */
using System.Collections.Generic;

public static class CurrencyTypeExtensions
{
    private static Dictionary<string, CurrencyType> _currencyTypes = new Dictionary<string, CurrencyType>
    {
        { "$", CurrencyType.RealMoney },
        { "coins", CurrencyType.GameMoney },
        { "group", CurrencyType.Group }
    };

    public static CurrencyType GetCurrencyType(string typeString)
    {
        CurrencyType currencyType;
        if (!_currencyTypes.TryGetValue(typeString.ToLower(), out currencyType))
        {
            // Unknown strings default to RealMoney; a null string throws in ToLower before the
            // lookup.
            currencyType = CurrencyType.RealMoney;
        }

        return currencyType;
    }
}
