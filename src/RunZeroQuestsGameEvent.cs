using Assets.Scripts.Quests;

/// <summary>
/// Queued start of the quests that cost nothing, run when the garden processes its events.
/// </summary>
public class RunZeroQuestsGameEvent : GameEvent
{
	public RunZeroQuestsGameEvent()
	{
		Priority = GameEventsPriority.Normal;
		Key = "RunZeroQuests";
	}

	public override void Execute()
	{
		if (QuestSystem.HasInstance)
		{
			QuestSystem.Instance.RunZeroQuests();
		}
	}

	public override bool IsFinished()
	{
		return true;
	}
}//EndOfclass
