using System;
using DG.Tweening;
using Match3Engine;
using TMPro;
using UnityEngine;

/// <summary>
/// The match-3 overlay: the win text, the flying coins and tournament points, the x3 notice.
/// </summary>
public class UIMatch3Window : UIBaseWindow
{
	public RewardAnimController AnimController;
	public GameObject winText;
	public GameObject tournamentPointPrefab;
	public TMP_Text x3PointsText;

	/// <summary>
	/// The level's overlay stays while the level runs: the back key does not close it.
	/// </summary>
	public override void TryCloseWindowByEscapeButton()
	{
	}

	/// <summary>
	/// Shows the win text for duration seconds; callback(false) tells that it is gone.
	/// </summary>
	public void ShowWinText(float duration, Action<bool> callback)
	{
		if (winText != null)
			winText.SetActive(true);
		DOTween.Sequence().AppendInterval(duration).AppendCallback(() =>
		{
			if (winText != null)
				winText.SetActive(false);
			callback(false);
		});
	}

	/// <summary>
	/// Points fly from the world position to the tournament counter, which then shows the total.
	/// </summary>
	public void PlayTournamentPointsAnim(int points, Vector3 startPos, FlyingElementAnimType animType)
	{
		var hud = HUDController.Instance;
		AnimController.PlayAnimation(new UIFlyingAnimParams
		{
			startPoint = startPos,
			endPoint = hud.ProgressPanel.TournamentPoints.transform.position,
			flyingAnimType = animType,
			callback = () =>
			{
				hud.ProgressPanel.SetTPointsCount(SessionAssistant.logic.TournamentPoints);
				hud.PlayTPointsPartEffect();
			}
		}, tournamentPointPrefab);
	}

	/// <summary>
	/// Shows the tripled points of the explosion that spent the x3 bonus for delay seconds.
	/// </summary>
	public void ProcessX3TPoints(int points, float delay)
	{
		if (x3PointsText == null)
			return;
		x3PointsText.text = "x3 +" + points;
		x3PointsText.gameObject.SetActive(true);
		DOTween.Sequence().AppendInterval(delay).AppendCallback(() => x3PointsText.gameObject.SetActive(false));
	}
}//EndOfclass
