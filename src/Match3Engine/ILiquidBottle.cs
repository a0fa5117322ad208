namespace Match3Engine
{
	/// <summary>
	/// A bottle filled with liquid units up to its capacity.
	/// </summary>
	public interface ILiquidBottle
	{
	}//EndOfinterface
}//EndOfnamespace
