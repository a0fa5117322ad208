using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Chain-combo popup; length picks both the localized text and the target scale, so scales needs at
/// least length + 1 entries.
/// </summary>
public class UIExplosionChainPopupTween : UIElementBaseAnimation
{
  public Vector3 pos;
  public int length;
  public float[] scales;
  public TMP_ColorGradient[] colors;
  private bool _animate;
  private Sequence _seq;

  public override void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
  {
    this._animate = true;
    TMP_Text component = this.GetComponentInChildren<TMP_Text>();
    component.text = Language.Get("BoomX" + (object)this.length, "Match3");
    Color color = component.color;
    // The text alpha is faded from clear back to the colour it had on entry, then faded out again
    // before destroying.
    this.pos.z = 0.0f;
    int index = Random.Range(0, this.colors.Length);
    component.colorGradientPreset = this.colors[index];
    component.color = Color.clear;
    this.transform.position = this.pos;
    this.transform.localScale = Vector3.one * 0.5f;
    this._seq = DOTween.Sequence();
    // Timeline: 0.1 s pop-in, 0.5 s hold, 0.2 s shrink and fade, then self-destroy, about 0.8 s in
    // total.
    this._seq.Append((Tween) this.transform.DOScale(this.scales[this.length], 0.1f));
    this._seq.Join((Tween) component.DOColor(color, 0.1f));
    this._seq.AppendInterval(0.5f);
    this._seq.Append((Tween) this.transform.DOScale(0.9f, 0.2f));
    this._seq.Join((Tween) component.DOColor(Color.clear, 0.2f));
    this._seq.AppendCallback(new TweenCallback(this.TryDestroyObject));
  }

  public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
  {
    // Completing with callbacks fires TryDestroyObject, so hiding always ends with the object
    // destroyed.
    if (!this._seq.IsComplete())
      this._seq.Complete(true);
    else
      this.TryDestroyObject();
  }

  private void TryDestroyObject()
  {
    if (!((Object) this.gameObject != (Object) null))
      return;
    Object.Destroy((Object) this.gameObject);
  }

  public override bool IsAnimationPlaying() => this._animate;
}
