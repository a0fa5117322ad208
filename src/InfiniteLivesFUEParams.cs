/// <summary>
/// What the unlimited-lives tutorial shows: the minutes just granted.
/// </summary>
public class InfiniteLivesFUEParams
{
	public int Minutes;
}//EndOfclass
