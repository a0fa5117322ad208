using Match3Engine.Core.Ability;

namespace Match3Engine
{
	/// <summary>
	/// Read the lock flags of a chip or slot (its own and those of its stacked abilities) as permissions.
	/// </summary>
	public static class AbilityLocks
	{
		public static bool SwapUnlocked(this AbilityRoot root)
		{
			return !root.LockSwap;
		}

		public static bool MatchUnlocked(this AbilityRoot root)
		{
			return !root.LockMatch;
		}
	}//EndOfclass
}//EndOfnamespace
