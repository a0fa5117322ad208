/// <summary>
/// A plain data record for one coin transaction: its source, categories, amount, level and coin
/// balance.
/// </summary>
public class CoinsTxnData
{
	public string sourceId;

	public string category;

	public string subCategory;

	public int amount;

	public int level;

	public int coinsBalance;

	public CoinsTxnData()
	{
	}
}
