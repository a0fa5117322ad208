namespace Assets.Scripts.Cutscene
{
	/// <summary>
	/// A condition asset: Update takes in the game's current state, GetState tells whether the condition holds.
	/// </summary>
	public abstract class ConditionNode : Node
	{
		public virtual void Update()
		{
		}

		public abstract bool GetState();
	}//EndOfclass
}
