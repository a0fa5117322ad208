namespace Match3Engine.StatebleItem
{
	/// <summary>
	/// One state of an item that changes behaviour by state; the item forwards its events to the
	/// current state.
	/// </summary>
	public interface IState<T>
	{
		void OnActivate(T context);
		void OnDeactivate(T context);
		void FinishMove(T context);
		bool ProcessExplodeIn(T context);
		bool ProcessBooster(T context, BoosterType booster);
	}//EndOfinterface
}//EndOfnamespace
