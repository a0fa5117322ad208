/*
 * Describes one challenge reward with its draw weight, editable in the inspector. Weight exposes
 * chanceToWin to IWeightObject consumers, and GetRequirement builds a reward object from reqName
 * and additionalName.
 */
using UnityEngine;

[System.Serializable]
public struct ChallengeRewardData : IWeightObject
{
	public float Weight
	{
		get
		{
			return chanceToWin;
		}
	}

	public BaseReward GetRequirement()
	{
		// Amount is fixed at 1 here, and the amount field is not used.
		return BaseReward.CreateRewardByType(type, 1, reqName, additionalName);
	}

	[Tooltip("Тип награды")]
	public RewardType type;

	[Tooltip("Количество награды")]
	public int amount;

	[Tooltip("Идентификатор сундучков")]
	public string itemId;

	[Tooltip("Иконка награды")]
	public string iconName;

	[Range(0f, 100f)]
	[Tooltip("Шанс получения данной награды")]
	public int chanceToWin;

	[Tooltip("Имя квеста для проигрывания кат сцены")]
	public string questToPlay;

	[Tooltip("Проверка на наличие объекта (животного, здания, платья и тд.)")]
	public string reqName;

	[Tooltip("Проверка на наличие объекта (животного, здания, платья и тд.)")]
	public string additionalName;
}
