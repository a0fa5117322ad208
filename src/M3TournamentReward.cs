/// <summary>
/// The rewards of one place in a match-3 tournament.
/// </summary>
[System.Serializable]
public class M3TournamentReward
{
	public RewardData[] rewards;
}
