using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays flying reward animations: copies of a prefab fly from the start point to the end point,
/// straight, in an arc, or up first and then to the target, as the params' type says.
/// </summary>
public class RewardAnimController : MonoBehaviour
{
	public GameObject coinPrefab;
	public float flyDuration = 0.6f;

	private readonly List<Sequence> _sequences = new List<Sequence>();

	public void PlayCoinsAnimation(UIFlyingAnimParams p)
	{
		Play(p, coinPrefab);
	}

	public void PlayAnimation(UIFlyingAnimParams p, GameObject prefab)
	{
		Play(p, prefab);
	}

	/// <summary>
	/// Stops the running animations; with complete their items land at once and all callbacks run.
	/// </summary>
	public void KillDefaultAnimation(bool complete)
	{
		foreach (var seq in _sequences.ToArray())
		{
			seq.Kill(complete);
		}
		_sequences.Clear();
	}

	private void Play(UIFlyingAnimParams p, GameObject prefab)
	{
		var seq = DOTween.Sequence();
		_sequences.Add(seq);
		var count = Mathf.Max(p.totalRewardCount, 1);
		for (int i = 0; i < count; i++)
		{
			var landed = i + 1;
			var item = prefab != null ? Instantiate(prefab, transform, false) : null;
			if (item != null)
			{
				item.transform.position = p.startPoint;
				item.SetActive(false);
			}
			var start = i * p.delayStep;
			seq.InsertCallback(start, () =>
			{
				if (item != null)
					item.SetActive(true);
			});
			if (item != null)
			{
				seq.Insert(start, item.transform.DOPath(GetPath(p), flyDuration));
				if (p.flyingAnimType == FlyingElementAnimType.M3ArcWithScale)
				{
					item.transform.localScale = Vector3.one * 0.5f;
					seq.Insert(start, item.transform.DOScale(1f, flyDuration));
				}
			}
			seq.InsertCallback(start + flyDuration, () =>
			{
				if (item != null)
					Destroy(item);
				if (p.endFlyingItem != null && p.totalRewardCount > 0)
					p.endFlyingItem(landed);
			});
		}
		seq.OnComplete(() =>
		{
			_sequences.Remove(seq);
			if (p.callback != null)
				p.callback();
		});
	}

	private static Vector3[] GetPath(UIFlyingAnimParams p)
	{
		var mid = (p.startPoint + p.endPoint) * 0.5f;
		switch (p.flyingAnimType)
		{
			case FlyingElementAnimType.M3Arc:
			case FlyingElementAnimType.M3ArcWithScale:
				mid += Vector3.up * Vector3.Distance(p.startPoint, p.endPoint) * 0.3f;
				return new[] { mid, p.endPoint };
			case FlyingElementAnimType.M3UpThenTarget:
			case FlyingElementAnimType.M3UpThenTargetX3:
				return new[] { p.startPoint + Vector3.up, p.endPoint };
			default:
				return new[] { p.endPoint };
		}
	}
}//EndOfclass
