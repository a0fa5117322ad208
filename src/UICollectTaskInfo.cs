/*
 * Shows one goal slot of the task bar: an icon, a counter and an optional special counter, with a
 * check mark once the goal is met. SetData has three forms; the string form sets _onlyCount so
 * RefreshData keeps redrawing it as a plain count, and no method here clears that flag.
 * GetCurrentCounterElement decides which of the two counters is visible for each form.
 */
using DG.Tweening;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICollectTaskInfo : MonoBehaviour
{
    private const string ACTION_TRIGGER = "action";

    public int Id;
    public int Need;
    public int Count;

    public Image Icon;
    public Image SecIcon;
    public RectTransform endPointForAnim;

    public TMP_Text TaskText;
    public TMP_Text SpecialText;
    public TMP_Text Counter;
    [SerializeField]
    private TMP_Text _specialCounter;

    public GameObject checkMark;

    public GameObject partEffect;

    [SerializeField]
    private Animator[] _imageAnimators;

    private bool _onlyCount;

    private Transform _tr;

    #region Instance

    private void Awake()
    {
        _tr = transform;
    }

    #endregion Instance

    private TMP_Text GetCurrentCounterElement(bool useSpecial)
    {
        // When a special counter exists, only the chosen one of the two counters stays active;
        // without it the plain Counter is always used.
        if (_specialCounter != null)
        {
            Counter.gameObject.SetActive(!useSpecial);
            _specialCounter.gameObject.SetActive(useSpecial);
            return !useSpecial ? Counter : _specialCounter;
        }

        return Counter;
    }

    public void SetData(int count)
    {
        Count = count;
        GetCurrentCounterElement(false).text = count.ToString();
    }

    public void SetData(int count, int need)
    {
        Count = count;
        Need = need;
        if (Count != Need)
        {
            // Shows how many are still needed, prefixed with a colour tag; for example need 10 and
            // count 3 show 7 in the special counter.
            GetCurrentCounterElement(true).text = UITextMultyColor.GetTagFromColor("#C15A3C") + (need - count).ToString();
        }
        else
        {
            GetCurrentCounterElement(false).text = string.Empty;
            // The activeSelf check makes the sound and appear animation play once, on the
            // first call that reaches Count == Need, and not on later refreshes.
            if (checkMark != null && !checkMark.activeSelf)
            {
                AudioAssistant.Instance.Shot("TilesCollected");
                checkMark.SetActive(true);
                var anim = checkMark.GetComponent<Animation>();
                if (anim != null)
                    anim.Play("CheckMarkInTaskBarAppear");
            }
        }
    }

    public void SetData(string task, int count)
    {
        Count = count;
        if (TaskText)
        {
            TaskText.text = task;
        }
        var current = GetCurrentCounterElement(false);
        if (current)
        {
            current.text = count.ToString();
        }
        _onlyCount = true;
    }

    public void RefreshData()
    {
        if (_onlyCount)
        {
            SetData(Count);
        }
        else
        {
            SetData(Count, Need);
        }
    }

    public void SetIcon(int id)
    {
        var sprites = PoolManager.Instance.TaskSprites;
        // The first sprite entry whose chipId matches is used; the secondary icon is hidden when
        // that entry has no secondary sprite, and with no match both icons stay as they were.
        foreach (var sprite in sprites)
        {
            if (sprite.chipId == id)
            {
                Icon.sprite = sprite.sprite;
                SecIcon.sprite = sprite.secSprite;
                SecIcon.enabled = SecIcon.sprite != null;
                break;
            }
        }
    }

    public Vector3 GetPos()
    {
        // World position of the icon's rect centre, or of this slot's own rect when there is no
        // icon, with z flattened to 0.
        var trans = Icon != null ? Icon.GetComponent<RectTransform>() : GetComponent<RectTransform>();
        var tg = trans.TransformPoint(trans.rect.center);
        tg.z = 0;
        return tg;
    }

    public void DestroyWithAnim()
    {
        var destY = transform.parent.position.y;
        // The icon slides to the parent's y over 0.5 seconds, then the whole slot object is
        // destroyed.
        Icon.rectTransform.DOMoveY(destY, .5f).OnComplete(() => { Destroy(gameObject); });
    }

    public void PlayPartEffect()
    {
        // Skips the effect until Awake has cached the transform.
        if (!_tr)
            return;
        var part = Instantiate(partEffect);
        part.transform.position = _tr.position;
        Destroy(part, part.GetComponent<ParticleSystem>().main.duration);
    }

    public void PlayPulseAnimation()
    {
        for (var i = 0; i < _imageAnimators.Length; i++)
        {
            _imageAnimators[i].SetTrigger(ACTION_TRIGGER);
        }
    }
}
