/// <summary>
/// A daily challenge: a sequence of levels the server offers for a day.
/// </summary>
public class DailyChallenge
{
	public string Id;
	public int[] levels = new int[0];

	public bool IsLastLevel(int level)
	{
		return levels.Length > 0 && levels[levels.Length - 1] == level;
	}
}
