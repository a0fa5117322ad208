/// <summary>
/// The player's in-app purchases: the deposits made since the last level ended, and whether the player ever paid.
/// </summary>
public class IAPHistory
{
	public int DepositsBeforeLevel;
	public bool NewDepositBeforeLevel;
	public float GrossBeforeLevel;
	public int TotalDeposits;

	public bool IsDepositor()
	{
		return TotalDeposits > 0;
	}

	public void ClearBeforeLevels()
	{
		DepositsBeforeLevel = 0;
		NewDepositBeforeLevel = false;
		GrossBeforeLevel = 0f;
	}
}
