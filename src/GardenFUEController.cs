/// <summary>
/// The garden's tutorial arrows. They point at the quests of the garden, which this game does not
/// hold, so neither arrow is asked for.
/// </summary>
public class GardenFUEController
{
	/// <summary>
	/// Shows the named tutorial unless it was shown before (force shows it again), keeping it in
	/// the save; false when it is not shown.
	/// </summary>
	public bool TryShowFUEConditionsByName(string name, bool force, InfiniteLivesFUEParams fueParams)
	{
		var saves = Assets.Scripts.Core.StorageController.Instance.SavesData;
		if (!force && saves.ContainsScheduledFUE(name))
		{
			return false;
		}
		saves.AddScheduledFUE(name);
		UnityEngine.Debug.LogFormat("[FUE] {0}{1}", name, fueParams != null ? " " + fueParams.Minutes : string.Empty);
		return true;
	}

	public bool ShouldShowNeedKeysFUE()
	{
		return false;
	}

	public bool ShouldShowCompleteQuestFUE()
	{
		return false;
	}
}
