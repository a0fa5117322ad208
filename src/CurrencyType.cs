/// <summary>
/// Three currency kinds with implicit values: RealMoney 0, GameMoney 1, Group 2.
/// </summary>
public enum CurrencyType
{
	RealMoney,
	GameMoney,
	Group
}
