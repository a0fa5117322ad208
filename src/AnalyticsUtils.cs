/*
 * Static helpers that turn the current game state and game objects into fixed string identifiers
 * for analytics. The level source depends on the active scene and the level sequence mode, and the
 * challenge id exists only in daily challenge mode. The shop category comes from the element type,
 * and the quest type from the quest's parents.
 */
using System.Linq;
using Assets.Scripts.Quests;
using Match3Engine;

public static class AnalyticsUtils
{
	public static string GetLevelSourceTypeId()
	{
		// Any scene other than Match3Scene reports main_scene, whatever the sequence mode is.
		if (SceneLoader.Instance.CurrentSceneName == "Match3Scene")
		{
			LevelSequenceMod sequenceMode = LevelLoadController.Instance.SequenceMode;
			switch (sequenceMode)
			{
			case LevelSequenceMod.DailyChallangeMode:
				return "challenge";
			case LevelSequenceMod.InfinityMode:
				return "infinite";
			case LevelSequenceMod.FUEMode:
				return "fue";
			case LevelSequenceMod.MainMode:
			case LevelSequenceMod.QuestMode:
				return "main_level";
			default:
				return "main_level";
			}
		}
		return "main_scene";
	}

	public static string GetChallengeId()
	{
		// Returns null outside daily challenge mode. Otherwise it reads the id of the challenge
		// currently being played.
		if (LevelLoadController.Instance.SequenceMode != LevelSequenceMod.DailyChallangeMode)
		{
			return null;
		}
		return GameController.Instance.DailyChallenges.GetCurrentPlayingChallenge().Id;
	}

	public static string GetCategoryString(ShopElementType elementType)
	{
		switch (elementType)
		{
		case ShopElementType.Pet:
		case ShopElementType.PetSkin:
			return "animal";
		case ShopElementType.CharacterSkin:
			return "skin";
		case ShopElementType.Building:
		case ShopElementType.BuildingSkin:
			return "decor";
		default:
			return "default";
		}
	}

	public static string GetQuestType(Quest quest)
	{
		// A quest with a parent day is always main_quest, even if it also belongs to an event
		// pack.
		if (quest.ParentDay != null)
		{
			return "main_quest";
		}
		if (quest.ParentEventPack != null)
		{
			// Checks every quest in the parent pack, not only this one. If any quest awards
			// Frendies the result is friendies, otherwise a star price on any quest gives
			// side_quest. A pack with neither, or a quest with no parent at all, yields null.
			if (quest.ParentEventPack.EventPackQuests.Values.Any((Quest x) => x.Frendies > 0))
			{
				return "friendies";
			}
			if (quest.ParentEventPack.EventPackQuests.Values.Any((Quest x) => x.PriceStars > 0))
			{
				return "side_quest";
			}
		}
		return null;
	}
}
