using System.Collections.Generic;

namespace Assets.Scripts.Quests
{
	/// <summary>
	/// A quest of the garden: it belongs to a day of the story or to an event pack, and costs stars or frendies.
	/// </summary>
	public class Quest
	{
		public QuestDay ParentDay;
		public EventPack ParentEventPack;
		public int PriceStars;
		public int Frendies;
		public bool Started;
	}

	public class QuestDay
	{
	}

	public class EventPack
	{
		public Dictionary<string, Quest> EventPackQuests = new Dictionary<string, Quest>();
	}
}
