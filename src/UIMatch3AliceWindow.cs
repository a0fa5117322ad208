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

  /// <summary>
  /// The event offset shifts the first child so the character avoids an event panel when one is
  /// visible.
  /// </summary>
  public void ShowAlice(bool happy, bool eventVisible = false)
  {
    this.transform.GetChild(0).localPosition = (Vector3) (!eventVisible ? Vector2.zero : this._eventOffset);
    this.OpenWindow();
    this.BringToTheForeground();
    if (happy)
      this.PlayAnimation(this._happyAnimName, this._happyIdleAnimName);
    else
      this.PlayAnimation(this._sadAnimName, this._sadIdleAnimName);
  }

  public void HideAlice(bool happy) => this.CloseWindow();

  private void PlayAnimation(string animName, string idleAnimName)
  {
    if (this._animation != null)
      this.StopCoroutine(this._animation);
    this._animation = this.StartCoroutine(this.PlayAnimationCoroutine(animName, idleAnimName));
  }

  /// <summary>
  /// Plays the reaction once, waits for its length, then loops the matching idle animation.
  /// </summary>
  private IEnumerator PlayAnimationCoroutine(string animName, string idleAnimName)
  {
    // FindAnimation returns null for an unknown name, so each serialized animation name must exist
    // in the skeleton data.
    float duration = this._characterSpine.SkeletonData.FindAnimation(animName).Duration;
    this._characterSpine.AnimationState.SetAnimation(0, animName, false);
    yield return (object) new WaitForSeconds(duration);
    this._characterSpine.AnimationState.SetAnimation(0, idleAnimName, true);
  }
}
