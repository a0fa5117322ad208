/// <summary>
/// A plain data record for one customisation: its source, type, item ids, and the coins, Frendies
/// and keys spent.
/// </summary>
public class CustomizeLocationParams
{
	public SourceParameters sourceParams;

	public string customType;

	public string itemId;

	public string selectedItemId;

	public int coinsSpent;

	public int friendiesSpent;

	public int keysSpent;

	public CustomizeLocationParams()
	{
	}
}
