/*
 * A snapshot of the player's currency and booster counts read from save data, stored by position
 * in two lists.
 */
using System.Collections.Generic;

public class BalanceParams
{
	public List<int> CurrencyBalance = new List<int>();

	public List<int> BoosterBalance = new List<int>();

	public BalanceParams()
	{
	}

	/// <summary>
	/// Appends rather than replaces, so a second call duplicates every entry. The getters assume a
	/// single fill in the order coins, Frendies, stars.
	/// </summary>
	public void FillParams(SavesData savesData)
	{
		CurrencyBalance.Add(savesData.Progress.Coins);
		// A missing GR counts as zero Frendies, which keeps the index layout intact.
		CurrencyBalance.Add((savesData.GR != null) ? savesData.GR.GetResourceAmount(GameResourceType.Frendies) : 0);
		CurrencyBalance.Add(savesData.Progress.Stars);
		for (int i = 0; i < AnalyticsConstants.boosterAnalyticsIds.Length; i++)
		{
			BoosterBalance.Add(savesData.GetBoosterCount(AnalyticsConstants.boosterAnalyticsIds[i]));
		}
	}

	public int GetCoins()
	{
		return CurrencyBalance[0];
	}

	public int GetFriendies()
	{
		return CurrencyBalance[1];
	}

	public int GetKeys()
	{
		// Returns the third entry, which FillParams takes from Progress.Stars.
		return CurrencyBalance[2];
	}
}
