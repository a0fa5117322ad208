namespace Match3Engine
{
	/// <summary>
	/// Finish handler of a daily-challenge level sequence: a won level earns no level reward and does
	/// not advance the map; it reports the win and opens the next level of the sequence, or ends the
	/// sequence after its last level, back in the garden.
	/// </summary>
	public class SequenceLevelFinishHandler : LevelFinishHandler
	{
		protected override void Awake()
		{
			base.Awake();
			CheckLevelWasStarted = false;
			RewardForLevelComplete = false;
		}

		public override void OnLevelWasFinished(LevelFinishData levelFinishData)
		{
			AudioAssistant.Instance.Shot("YouWin", 0);
			var loader = LevelLoadController.Instance;
			loader.OnLevelEnd(true);
			SessionAssistant.logic.AnalyticsCollector.OnLevelComplete(levelFinishData);
			if (!loader.IsSequenceComplete())
				loader.LoadNextLevelFromSequence();
			else
				loader.EndMatch3Game();
		}
	}//EndOfclass
}//EndOfnamespace
