using UnityEngine;

/// <summary>
/// An item of the roulette settings: the reward it gives, from which Match-3 level it can be won
/// and its picture on the wheel.
/// </summary>
[System.Serializable]
public class RouletteItem
{
	public string id;
	public RewardData reward;
	public int minMatch3Level;
	public Sprite sprite;

	public BaseReward CreateChildReward()
	{
		return BaseReward.CreateRewardByRewardData(reward);
	}

	public bool CheckConditions()
	{
		return GameController.Instance.GetMatch3Level() >= minMatch3Level;
	}

	public void DoPostAction()
	{
	}

	public Sprite GetUIRouletteSprite()
	{
		return sprite;
	}
}//EndOfclass
