using System.Collections.Generic;

namespace Assets.Scripts.Quests
{
	/// <summary>
	/// The garden's quests.
	/// </summary>
	public class QuestSystem : MonoSingleton<QuestSystem>
	{
		public List<Quest> Quests = new List<Quest>();

		/// <summary>
		/// The quest of that name; null when there is none.
		/// </summary>
		public Quest GetQuestByName(string name)
		{
			return Quests.Find(x => x.Name == name);
		}

		/// <summary>
		/// Starts every quest that costs nothing (no stars, no frendies) and has not started yet.
		/// </summary>
		public void RunZeroQuests()
		{
			foreach (var quest in Quests)
			{
				if (!quest.Started && quest.PriceStars == 0 && quest.Frendies == 0)
				{
					quest.Started = true;
				}
			}
		}
	}//EndOfclass
}//EndOfnamespace
