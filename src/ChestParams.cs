/// <summary>
/// A plain data record for a roulette chest result: its source, gross value, landed sector and
/// spins used.
/// </summary>
public class ChestParams
{
	public Roulette roulette;

	public RewardSourceType sourceType;

	public float gross;

	public RouletteSector sector;

	public int spinsUsed;

	public ChestParams()
	{
	}
}
