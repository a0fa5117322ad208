using UnityEngine;

namespace Match3Engine.FUE
{
	/// <summary>
	/// The steps of a tutorial, each an action; tournamentSteps gives the tournament tutorial sequence of each step (0 = none).
	/// </summary>
	public class FUEMechanic : ScriptableObject
	{
		public FUEAction[] actions = new FUEAction[0];
		public int[] tournamentSteps;
	}
}
