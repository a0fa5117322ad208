using TMPro;
using UnityEngine;

/// <summary>
/// The tournament part of the win window: the points the level earned.
/// </summary>
public class UIM3TournamentResultPanel : MonoBehaviour
{
	public TMP_Text pointsText;

	public void SetData(LevelFinishData data, int level)
	{
		pointsText.text = data.tPoints.ToString();
	}
}//EndOfclass
