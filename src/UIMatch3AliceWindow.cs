/*
 * Shows a Spine character in a happy or sad pose: a one-shot animation plays, then a looping idle
 * takes over after its duration. The content is shifted by _eventOffset when an event is visible.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class UIMatch3AliceWindow : UIBaseWindow
{
  [SerializeField]
  private SkeletonGraphic _characterSpine;
  [SerializeField]
  private string _happyAnimName;
  [SerializeField]
  private string _happyIdleAnimName;
  [SerializeField]
  private string _sadAnimName;
  [SerializeField]
  private string _sadIdleAnimName;
  [SerializeField]
  private Vector2 _eventOffset;
  private Coroutine _animation;

  public void ShowAlice(bool happy, bool eventVisible = false)
  {
    transform.GetChild(0).localPosition = !eventVisible ? Vector2.zero : _eventOffset;
    OpenWindow();
    BringToTheForeground();
    if (happy)
      PlayAnimation(_happyAnimName, _happyIdleAnimName);
    else
      PlayAnimation(_sadAnimName, _sadIdleAnimName);
  }

  /// <summary>
  /// happy is ignored; hiding only closes the window.
  /// </summary>
  public void HideAlice(bool happy) => CloseWindow();

  private void PlayAnimation(string animName, string idleAnimName)
  {
    // Stopping the old coroutine keeps a pending idle switch from overriding the new animation.
    if (_animation != null)
      StopCoroutine(_animation);
    _animation = StartCoroutine(PlayAnimationCoroutine(animName, idleAnimName));
  }

  private IEnumerator PlayAnimationCoroutine(string animName, string idleAnimName)
  {
    // The wait uses the one-shot clip's duration from the skeleton data; both animations play on
    // track 0.
    float duration = _characterSpine.SkeletonData.FindAnimation(animName).Duration;
    _characterSpine.AnimationState.SetAnimation(0, animName, false);
    yield return new WaitForSeconds(duration);
    _characterSpine.AnimationState.SetAnimation(0, idleAnimName, true);
  }
}
