/// <summary>
/// The player's daily challenge history kept in the save: the daily challenge tutorial steps done.
/// </summary>
public class DCHistory
{
	public DailyChallengeSystem.FUEsStep FUEStep;
}//EndOfclass
