/// <summary>
/// A plain data record pairing a currency name with an amount.
/// </summary>
public class CurrencyParams
{
	public int amount;

	public string currencyName;

	public CurrencyParams()
	{
	}
}
