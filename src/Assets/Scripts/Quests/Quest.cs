using System.Collections.Generic;

namespace Assets.Scripts.Quests
{
	/// <summary>
	/// A quest of the garden: it belongs to a day of the story or to an event pack, and costs stars or frendies.
	/// </summary>
	public class Quest
	{
		public string Name;
		public QuestDay ParentDay;
		public EventPack ParentEventPack;
		public int PriceStars;
		public int Frendies;
		public bool Started;

		/// <summary>
		/// Starts the quest (paid or free, with or without its cut scene, forced or in turn); a quest starts once.
		/// </summary>
		public void Start(bool paid, bool withCutScene, bool forced)
		{
			if (Started)
				return;
			Started = true;
			UnityEngine.Debug.Log("Quest started: " + Name);
		}
	}

	public class QuestDay
	{
	}

	public class EventPack
	{
		public Dictionary<string, Quest> EventPackQuests = new Dictionary<string, Quest>();
	}
}
