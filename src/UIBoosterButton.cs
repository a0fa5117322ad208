using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a booster's count, a plus icon when none remain, and a pulsing highlight while the booster
/// is selected.
/// </summary>
public class UIBoosterButton : MonoBehaviour
{
  public Image highlight;
  public GameObject plusIcon;
  public GameObject counterIcon;
  public Button buttonRef;
  private TMP_Text counterText;
  private Sequence _highlightSq;

  private void Awake()
  {
    this.counterText = this.counterIcon.GetComponentInChildren<TMP_Text>();
    this.buttonRef = this.GetComponent<Button>();
  }

  public void SetState(int count, bool active)
  {
    if ((Object) this.buttonRef == (Object) null)
      this.buttonRef = this.GetComponent<Button>();
    // Looked up again because SetState can run before Awake.
    this.counterText = this.counterIcon.GetComponentInChildren<TMP_Text>();
    if (count > 0)
    {
      this.counterText.text = count.ToString();
      this.counterIcon.SetActive(true);
      this.plusIcon.SetActive(false);
    }
    else
    {
      this.counterText.text = string.Empty;
      if ((Object) this.counterIcon != (Object) null)
        this.counterIcon.SetActive(false);
      if ((Object) this.plusIcon != (Object) null)
        this.plusIcon.SetActive(true);
    }
    // Each activation kills the running sequence and builds a new looping one: a 0.1 s delay, then
    // fade out and back in over 0.8 s each, repeated forever until deactivation kills it.
    if (active)
    {
      if (!((Object) this.highlight != (Object) null))
        return;
      this.highlight.gameObject.SetActive(true);
      this.highlight.color = Color.white;
      if (this._highlightSq != null)
        this._highlightSq.Kill();
      this._highlightSq = DOTween.Sequence();
      this._highlightSq.Append((Tween)this.highlight.DOColor(new Color(1f, 1f, 1f, 0.0f), 0.8f).SetEase<Tweener>(Ease.Linear));
      this._highlightSq.Append((Tween)this.highlight.DOColor(Color.white, 0.8f).SetEase<Tweener>(Ease.Linear));
      this._highlightSq.PrependInterval(0.1f);
      this._highlightSq.SetLoops<Sequence>(-1);
    }
    else
    {
      if (this._highlightSq != null)
        this._highlightSq.Kill();
      if (!((Object) this.highlight != (Object) null))
        return;
      this.highlight.gameObject.SetActive(false);
    }
  }
}
