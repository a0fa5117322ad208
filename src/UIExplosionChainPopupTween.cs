/*
 * Plays a short chain-explosion label at a world position. It scales up to the size for the chain
 * length while fading in with a random color gradient preset, holds for 0.5 s, then shrinks and
 * fades out before destroying itself.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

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
    _animate = true;
    TMP_Text label = GetComponentInChildren<TMP_Text>();
    label.text = Language.Get("BoomX" + length, "Match3");
    // The label's current color is kept as the fade-in target before the label is cleared.
    Color color = label.color;
    pos.z = 0.0f;
    int index = Random.Range(0, colors.Length);
    label.colorGradientPreset = colors[index];
    label.color = Color.clear;
    transform.position = pos;
    transform.localScale = Vector3.one * 0.5f;
    _seq = DOTween.Sequence();
    // length indexes both the scales array and the localization key.
    _seq.Append(transform.DOScale(scales[length], 0.1f));
    _seq.Join(label.DOColor(color, 0.1f));
    _seq.AppendInterval(0.5f);
    _seq.Append(transform.DOScale(0.9f, 0.2f));
    _seq.Join(label.DOColor(Color.clear, 0.2f));
    _seq.AppendCallback(TryDestroyObject);
  }

  public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
  {
    // Completing with callbacks runs TryDestroyObject at once.
    if (!_seq.IsComplete())
      _seq.Complete(true);
    else
      TryDestroyObject();
  }

  private void TryDestroyObject()
  {
    if (gameObject == null)
      return;
    Destroy(gameObject);
  }

  public override bool IsAnimationPlaying() => _animate;
}
