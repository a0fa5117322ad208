/// <summary>
/// Legacy serialized reward entry. ToNewFormat copies id into type and keeps amount and itemId
/// unchanged.
/// </summary>
[System.Serializable]
public struct RewardDataOldFormat
{
    public RewardType id;
    public int amount;
    public string itemId;

    public RewardData ToNewFormat()
    {
        return new RewardData()
        {
            type = id,
            amount = amount,
            itemId = itemId
        };
    }
}
