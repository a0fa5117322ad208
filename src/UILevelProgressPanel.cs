using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The level's top panel: level number, moves or time left, tournament points and one goal slot
/// per goal.
/// </summary>
public class UILevelProgressPanel : MonoBehaviour
{
	public TMP_Text levelText;
	public TMP_Text movesText;
	public TMP_Text timeText;
	public TMP_Text tournamentPointsText;
	public GameObject TournamentPoints;
	public Transform movesCountRoot;
	public GameObject timeRoot;
	public ParticleSystem particle;
	public RectTransform slotsRoot;
	public UICollectTaskInfo slotPrefab;

	private readonly List<UICollectTaskInfo> _slots = new List<UICollectTaskInfo>();

	public void SetLevelNum(int levelNum)
	{
		levelText.text = levelNum.ToString();
	}

	public void SetNoLevelNum()
	{
		levelText.text = string.Empty;
	}

	public void SetInfLevelNum()
	{
		levelText.text = "\u221E";
	}

	public void SetSeqLevelNum(int levelNum, int levelCount)
	{
		levelText.text = levelNum + "/" + levelCount;
	}

	/// <summary>
	/// Gained moves make the counter pulse.
	/// </summary>
	public void SetMovesCount(int count, bool received = false)
	{
		movesText.text = count.ToString();
		if (received)
		{
			movesCountRoot.DOScale(1.2f, 0.15f).SetLoops(2, LoopType.Yoyo);
		}
	}

	public void SetTimeLeft(float time)
	{
		var seconds = Mathf.Max(0, Mathf.CeilToInt(time));
		timeText.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
	}

	/// <summary>
	/// A timed level shows the time left in place of the moves.
	/// </summary>
	public void SetTimeLimitMode(bool enabled)
	{
		timeRoot.SetActive(enabled);
		movesCountRoot.gameObject.SetActive(!enabled);
	}

	public void SetTPointsCount(int count)
	{
		tournamentPointsText.text = count.ToString();
	}

	public void ClearSlots()
	{
		foreach (var slot in _slots)
		{
			if (slot != null)
				Destroy(slot.gameObject);
		}
		_slots.Clear();
	}

	public UICollectTaskInfo AddSlot(int chipId)
	{
		var slot = Instantiate(slotPrefab, slotsRoot, false);
		slot.gameObject.SetActive(true);
		slot.Id = chipId;
		slot.SetIcon(chipId);
		_slots.Add(slot);
		return slot;
	}

	public UICollectTaskInfo GetSlot(int id)
	{
		return _slots.Find(s => s != null && s.Id == id);
	}
}//EndOfclass
