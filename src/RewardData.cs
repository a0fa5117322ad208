/// <summary>
/// One reward row of the inspector or the server: its type, amount and, for roulette and shop
/// rewards, the item id.
/// </summary>
[System.Serializable]
public class RewardData
{
	public RewardType type;
	public int amount;
	public string itemId;
}
