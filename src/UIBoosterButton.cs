/*
 * Draws a booster button's state: the stock count or, at zero, a plus icon, and a pulsing
 * highlight while the booster is selected.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
    counterText = counterIcon.GetComponentInChildren<TMP_Text>();
    buttonRef = GetComponent<Button>();
  }

  public void SetState(int count, bool active)
  {
    if (buttonRef == null)
      buttonRef = GetComponent<Button>();
    // The text is fetched again on every call, so SetState works even if it runs before Awake.
    counterText = counterIcon.GetComponentInChildren<TMP_Text>();
    if (count > 0)
    {
      counterText.text = count.ToString();
      counterIcon.SetActive(true);
      plusIcon.SetActive(false);
    }
    else
    {
      // At zero or below, the counter is emptied and the plus icon is shown, e.g. after the last
      // booster is used.
      counterText.text = string.Empty;
      if (counterIcon != null)
        counterIcon.SetActive(false);
      if (plusIcon != null)
        plusIcon.SetActive(true);
    }
    // Each activation kills the running sequence and builds a new looping one: a 0.1 s delay, then
    // fade out and back in over 0.8 s each, repeated forever until deactivation kills it.
    if (active)
    {
      if (highlight == null)
        return;
      highlight.gameObject.SetActive(true);
      highlight.color = Color.white;
      if (_highlightSq != null)
        _highlightSq.Kill();
      _highlightSq = DOTween.Sequence();
      _highlightSq.Append(highlight.DOColor(new Color(1f, 1f, 1f, 0.0f), 0.8f).SetEase(Ease.Linear));
      _highlightSq.Append(highlight.DOColor(Color.white, 0.8f).SetEase(Ease.Linear));
      _highlightSq.PrependInterval(0.1f);
      _highlightSq.SetLoops(-1);
    }
    else
    {
      // Deselecting kills the pulse before hiding the highlight, so no tween keeps changing it.
      if (_highlightSq != null)
        _highlightSq.Kill();
      if (highlight == null)
        return;
      highlight.gameObject.SetActive(false);
    }
  }
}
