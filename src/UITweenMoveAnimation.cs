using DG.Tweening;
using UnityEngine;

/// <summary>
/// Slides a panel out by hideOffset to hide it (switching it off at the end) and back to where it
/// was first shown.
/// </summary>
public class UITweenMoveAnimation : UIElementBaseAnimation
{
	public Vector3 hideOffset;
	public float duration = 0.3f;

	private bool _shownPosSaved;
	private Vector3 _shownPos;
	private Tween _tween;

	private void SaveShownPos()
	{
		if (_shownPosSaved)
			return;
		_shownPosSaved = true;
		_shownPos = transform.localPosition;
	}

	public override void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
	{
		SaveShownPos();
		if (_tween != null)
			_tween.Kill();
		gameObject.SetActive(true);
		_tween = transform.DOLocalMove(_shownPos, duration).OnComplete(() => _tween = null);
	}

	public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
	{
		SaveShownPos();
		if (_tween != null)
			_tween.Kill();
		if (!gameObject.activeSelf)
			return;
		_tween = transform.DOLocalMove(_shownPos + hideOffset, duration).OnComplete(() =>
		{
			_tween = null;
			gameObject.SetActive(false);
		});
	}

	public override bool IsAnimationPlaying()
	{
		return _tween != null;
	}
}//EndOfclass
