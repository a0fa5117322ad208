/*
 * Drives the in-match HUD as a scene singleton. Other game code calls its methods to push hearts,
 * coins, stars, level number, moves, time, score and collect-goal counts into text fields and the
 * progress panel, and to show or hide panels through their tween animators. Booster state is read
 * from GameController.Instance, and each change to it resets the ControlAssistant input visitor
 * and refreshes both booster buttons. The energy bar is eased toward a score factor by one
 * coroutine at a time, held in currScoreAddCoroutine. LockUpdateProgress freezes the coin and star
 * text, and the task panel closes itself on a delay after ShowTaskPanel opens it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Core.InputModule.GameHandlers;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoSingleton<HUDController>
{
    [SerializeField]
    private Canvas _match3Canvas;
    public Canvas Match3Canvas
    {
        get
        {
            return _match3Canvas;
        }
    }

    /// <summary>
    /// Hearts text is refreshed by UpdateHeartsCount; the timer text is rewritten on each tick of
    /// timerUpdater while a countdown runs.
    /// </summary>
    public TMP_Text heartsCountTextElement;
    public TMP_Text heartsTimerTextElement;
    public TextMeshProUGUI coinsCountTextElement;
    public TextMeshProUGUI starsCounterTextElement;
    public GameObject ShufflePopup;
    public GameObject ExplosionChainPopup;

    public UIUpdater timerUpdater;

    public UITweenMoveAnimation ProgressPanelTrans;
    public UITweenMoveAnimation EnergyPanelTrans;
    public UITweenMoveAnimation SettingsPanelTrans;
    public UITweenMoveAnimation UserPanelTrans;
    public UITweenMoveAnimation BoosterPanelTrans;

    public RectTransform CoinsDestPoint;
    public RectTransform KeysDestPoint;
    [SerializeField]private GameObject _infinityHeartImg;

    public UILevelProgressPanel ProgressPanel;
    public EnergyBar EnergyBarSlider;
    public Toggle PauseButton;
    public Button QuitButton;
    public Button fueAnimInfoButton;
    /// <summary>
    /// Set true by UpdateSelectedBoosterPanel(true) and false by UpdateSelectedBoosterPanel(false);
    /// it is only written in this class.
    /// </summary>
    public bool cancelDisabled;

    public HammerBoosterButton HammerBoosterButton;
    public SwapBoosterButton SwapBoosterButton;
    public BoostersButton BoostersButton;

    public Button FinishButton;

    public GameObject BlackCarpet;

    public GameObject partEffect;
    public UISimpleInfoPopUp availPopUp;

    protected UITaskPanelWindow _taskPanelWindow;
    /// <summary>
    /// Seconds used twice: once as the delay before mHideTaskPanel runs, then again as the Invoke
    /// delay before the window's CloseWindow is called.
    /// </summary>
    [SerializeField]
    private int SHOW_TASK_PANEL_TIME = 1;

    protected int level;
    protected int score;
    protected int moves;
    protected float timeLeft;

    /// <summary>
    /// While true, UpdateCoinsCount and UpdateStarsCount leave their text unchanged; hearts are not
    /// affected.
    /// </summary>
    protected bool _lockUpdateProgress;

    /// <summary>
    /// Handle of the running energy-bar easing, so a new SetScore can stop it before starting
    /// another.
    /// </summary>
    protected Coroutine currScoreAddCoroutine;

    public bool hiddenEnergyBar { get; set; }
    public bool inventory;
    public bool IsBoosterButtonsShown { get; private set; }

    #region Instance
    #endregion

    #region Standart methods

    void Start()
    {
        // The button hides itself first, then input is locked before the finish routine starts, so
        // no further moves can be made while the level is being finished.
        FinishButton.onClick.AddListener(() =>
        {
            RefreshFinishButtonStatus(false);
            ControlAssistant.Instance.LockInput();
            StartCoroutine(SessionAssistant.logic.FinishLevelRoutine(true));
        });
    }

    private void OnEnable()
    {
        // Refreshes the three counters each time the HUD object becomes active, so values changed
        // while it was inactive are shown.
        UpdateHeartsCount();
        UpdateCoinsCount();
        UpdateStarsCount();
    }

    #endregion

    #region Core interface methods

    public void RefreshFinishButtonStatus(bool status)
    {
        FinishButton.gameObject.SetActive(status);
    }

    /// <summary>
    /// With cancel true, any selected Swap or Broom booster is deselected, input returns to the
    /// default handler visitor and both buttons are redrawn; with false, only the flag is cleared.
    /// </summary>
    public void UpdateSelectedBoosterPanel(bool cancel)
    {
        if (cancel)
        {
            cancelDisabled = true;
            if (GameController.Instance.IsBoosterSelected(BoosterType.Swap))
            {
                GameController.Instance.DeselectBooster(BoosterType.Swap);
                ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
            }
            if (GameController.Instance.IsBoosterSelected(BoosterType.Broom))
            {
                GameController.Instance.DeselectBooster(BoosterType.Broom);
                ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
            }
            RefreshBoosterButtons();
        }
        else cancelDisabled = false;
    }

    public void UpdateCoinsCount()
    {
        if (!_lockUpdateProgress)
        {
            coinsCountTextElement.text = GameController.Instance.GetCoins().ToString();
        }
    }

    public void UpdateStarsCount()
    {
        if (!_lockUpdateProgress)
        {
            starsCounterTextElement.text = GameController.Instance.GetStars().ToString();
        }
    }

    public void UpdateHeartsCount()
    {
        var controller = GameController.Instance;
        // When hearts can be subtracted the count and a recovery countdown (or the localized full
        // label) are shown; otherwise the count is cleared, the infinity-heart image is shown and
        // the timer counts down the time left in that state.
        var canSubstractHeart = controller.CanSubstractHeart();
        if (canSubstractHeart)
        {
            heartsCountTextElement.text = controller.GetHearts().ToString();
            if (!controller.IsHeartsLimitReached())
            {
                // The lambda is handed to timerUpdater, which recomputes the text on each update,
                // so the countdown stays current without further calls here.
                timerUpdater.StartUpdater(() => { heartsTimerTextElement.text = GetHeartRecoveryTimeLeftString(); });
            }
            else
            {
                timerUpdater.StopUpdater();
                heartsTimerTextElement.text = Language.Get("HUD.HeartsFull", "Common");
            }
        }
        else
        {
            heartsCountTextElement.text = string.Empty;
            timerUpdater.StartUpdater(() => { heartsTimerTextElement.text = GetTimeLeftNotLoseHeartsString(); });
        }

        if (_infinityHeartImg != null)
        {
            _infinityHeartImg.SetActive(!canSubstractHeart);
        }
    }

    private string GetHeartRecoveryTimeLeftString()
    {
        // The seconds value becomes mm:ss with hours dropped; for example 125 seconds gives
        // "02:05".
        var span = new TimeSpan(0, 0, GameController.Instance.GetHeartRecoveryTimeLeft());
        return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
    }

    private string GetTimeLeftNotLoseHeartsString()
    {
        var span = new TimeSpan(0, 0, GameController.Instance.GetTimeLeftNotLoseHearts());
        // Hours appear only when non-zero: 3725 seconds gives "1:02:05", while 125 seconds gives
        // "02:05". TimeSpan.Hours excludes whole days, so spans of a day or more lose that part.
        if (span.Hours > 0) return String.Format("{0:0}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
    }

    public void LockUpdateProgress(bool locked)
    {
        _lockUpdateProgress = locked;
    }

    public void ResetToInitialState()
    {
        // Stops every coroutine on this component, including a running score easing, before the
        // bar is zeroed so the old easing cannot write to it afterwards.
        StopAllCoroutines();
        EnergyBarSlider.Value = 0;
        EnergyBarSlider.SetX3Score(false);
        ProgressPanel.SetTPointsCount(0);
        ProgressPanel.SetLevelNum(0);
        ProgressPanel.SetMovesCount(0, false);
        ProgressPanel.ClearSlots();
        UserPanelTrans.gameObject.SetActive(false);

        // Each booster button is enabled only when GameController does not report its booster as
        // locked.
        HammerBoosterButton.EnableObject(!GameController.Instance.IsBoosterLocked(BoosterType.Broom), BoosterType.Broom);
        SwapBoosterButton.EnableObject(!GameController.Instance.IsBoosterLocked(BoosterType.Swap), BoosterType.Swap);
    }

    public void ResetProgress()
    {
        ProgressPanel.ClearSlots();
    }

    public EnergyBar GetEnergyBar()
    {
        return EnergyBarSlider;
    }

    public void BlurSlots()
    {
        // Darkens the board with the carpet and tints every cached Water item's sprite renderers
        // to 30% grey; UnblurSlots undoes both by resetting the tint to white.
        BlackCarpet.SetActive(true);
        if (FieldAssistant.Instance.HasCachedItems(typeof(Water)))
        {
            Color color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            foreach (var item in FieldAssistant.Instance.GetItems<Water>())
            {
                foreach (var render in item.GetComponentsInChildren<SpriteRenderer>())
                {
                    render.color = color;
                }
            }
        }
    }

    public void UnblurSlots()
    {
        // Unlike BlurSlots, a missing carpet is logged and the Water sprites are left untouched.
        if (BlackCarpet == null)
        {
            Debug.LogError("BlackCarpet in HUDController is absent!");
            return;
        }

        BlackCarpet.SetActive(false);
        if (FieldAssistant.Instance.HasCachedItems(typeof(Water)))
        {
            foreach (var item in FieldAssistant.Instance.GetItems<Water>())
            {
                foreach (var render in item.GetComponentsInChildren<SpriteRenderer>())
                {
                    render.color = Color.white;
                }
            }
        }
    }

    public void SetLevelNum(int levelNum)
    {
        level = levelNum;
        ProgressPanel.SetLevelNum(levelNum);
    }

    public void SetNoLevelNum()
    {
        ProgressPanel.SetNoLevelNum();
    }

    public void SetInfLevelNum()
    {
        ProgressPanel.SetInfLevelNum();
    }

    public void SetSeqLevelNum(int levelNum, int levelCount)
    {
        level = levelNum;
        ProgressPanel.SetSeqLevelNum(levelNum, levelCount);
    }

    public void SetMovesCount(int count)
    {
        // True only when the new count exceeds the stored one, e.g. going from 5 to 10 moves
        // passes true to the panel, while 10 to 9 passes false.
        var receivedMoves = moves < count;
        moves = count;
        ProgressPanel.SetMovesCount(count, receivedMoves);
    }

    public void SetTimeLeft(float time)
    {
        timeLeft = time;
        ProgressPanel.SetTimeLeft(timeLeft);
    }

    public void SetTimeLimitMode(bool enabled)
    {
        ProgressPanel.SetTimeLimitMode(enabled);
    }

    public void AddSlotToCollectPanel(int chipId, int needChips)
    {
        // The new slot starts at zero collected with needChips as its target.
        var slot = ProgressPanel.AddSlot(chipId);
        slot.SetData(0, needChips);
    }

    public void AddSlotToCollectPanel(int chipId)
    {
        var slot = ProgressPanel.AddSlot(chipId);
        slot.SetData(0);
    }
    public UICollectTaskInfo GetCollectPanelSlot(int id)
    {
        // Reads through the singleton rather than this instance, and returns null when no
        // HUDController instance exists.
        if (HUDController.Instance != null)
        {
            return HUDController.Instance.ProgressPanel.GetSlot(id);
        }
        return null;
    }

    public Vector3? GetCollectPanelSlotPos(int id)
    {
        // When no slot has this id, the origin is returned instead of null, and an error is logged
        // only in debug mode.
        var slot = ProgressPanel.GetSlot(id);
        if (slot != null)
        {
            return slot.GetPos();
        }
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogError("Incorrect fue data, can't find slot!");
        }
        return new Vector3();
    }

    public void SetCollectPanelSlotData(int id, int count, int need, bool noPartEffect = false)
    {
        var slot = ProgressPanel.GetSlot(id);
        // Unity's bool conversion treats a missing or destroyed slot as false, so unknown ids are
        // ignored.
        if (slot)
        {
            slot.SetData(count, need);
            // The particle effect and the TilesCollected sound play on every update unless
            // noPartEffect is passed.
            if (!noPartEffect)
            {
                slot.PlayPartEffect();
                AudioAssistant.Instance.Shot("TilesCollected");
            }
        }
    }

    public void SetCollectPanelSlotData(int id, int count)
    {
        var slot = ProgressPanel.GetSlot(id);
        if (slot)
        {
            slot.SetData(count);
        }
    }

    public void SetScore(int newScore, float factor)
    {
        score = newScore;

        if (currScoreAddCoroutine != null)
        {
            StopCoroutine(currScoreAddCoroutine);
        }
        currScoreAddCoroutine = StartCoroutine(SetScoreRoutine(newScore, factor));
    }

    protected IEnumerator SetScoreRoutine(int score, float factor)
    {
        // Each frame closes the fraction deltaTime*10 of the gap to factor; at 60 fps that is
        // about a sixth of the remaining distance. When factor is at or below the current value
        // the loop is skipped and the value is set directly.
        while (EnergyBarSlider.Value < factor)
        {
            EnergyBarSlider.Value = Mathf.Lerp(EnergyBarSlider.Value, factor, Time.deltaTime * 10);
            yield return 0;
        }
        EnergyBarSlider.Value = factor;
    }

    public void OnSettingsPressed(bool status)
    {
        // True hides the booster panel; false shows it again, turns the pause toggle off, drops
        // any selected booster back to the default input visitor and redraws the buttons. The
        // passed status is stored in IsBoosterButtonsShown either way.
        if (status)
        {
            BoosterPanelTrans.HideElement();
        }
        else
        {
            BoosterPanelTrans.ShowElement();
            if (PauseButton.isOn)
            {
                PauseButton.isOn = false;
            }
            if (GameController.Instance.IsBoosterSelected(BoosterType.Broom))
            {
                GameController.Instance.DeselectBooster(BoosterType.Broom);
                ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
            }
            if (GameController.Instance.IsBoosterSelected(BoosterType.Swap))
            {
                GameController.Instance.DeselectBooster(BoosterType.Swap);
                ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
            }

            RefreshBoosterButtons();
        }

        IsBoosterButtonsShown = status;
    }

    public void ShowHUD()
    {
        ProgressPanelTrans.ShowElement();
        SettingsPanelTrans.ShowElement();
        BoosterPanelTrans.ShowElement();
        ShowEnergyBar();
        ShowBoosterPanel();
    }

    public void HideHUD()
    {
        ProgressPanelTrans.HideElement();
        SettingsPanelTrans.HideElement();
        BoosterPanelTrans.HideElement();
        HideEnergyBar();
        // Passes true so the settings-closed path in OnSettingsPressed is skipped while hiding the
        // whole HUD.
        HideBoosterPanel(true);
    }

    public void ShowOnlyInventory()
    {
        UserPanelTrans.ShowElement();
    }

    public void HideOnlyInventory()
    {
        UserPanelTrans.HideElement();
    }

    public void DisableButtons()
    {
        DisableBoosterPanel();
        DisablePauseButton();
    }

    public void EnableButtons()
    {
        EnablePauseButton();
        EnableBoosterPanel();
    }

    public void DisablePauseButton()
    {
        // The toggle is switched off before being made non-interactable, so the HUD never ends up
        // stuck in the paused state.
        PauseButton.isOn = false;
        PauseButton.interactable = false;
        QuitButton.interactable = false;
        EnableInfoFueAnimButton(false);
    }

    public void EnablePauseButton()
    {
        PauseButton.interactable = true;
        QuitButton.interactable = true;
        EnableInfoFueAnimButton(true);
    }

    public void EnableInfoFueAnimButton(bool status)
    {
        var window = UIMainController.Instance.GetWindow<UIMatch3FUEAnimationWindow>("Match3FUEAnimationPopUp");
        // The info button is kept only when the FUE animation window exists and has at least one
        // mechanic to show; otherwise it is hidden. Disabling leaves it visible but
        // non-interactable.
        if (window &&
            window.GetLevelMechanicsCountToShow() > 0)
        {
            if (status)
            {
                fueAnimInfoButton.gameObject.SetActive(status);
            }
            fueAnimInfoButton.interactable = status;
        }
        else
        {
            fueAnimInfoButton.gameObject.SetActive(false);
        }
    }

    public void ShowShufflePopup()
    {
        ShufflePopup.SetActive(true);
        var dotw = DOTween.Sequence();
        // Starts turned 224 degrees about the view axis and spins back to upright while scaling to
        // 1 over 0.6 seconds; HideShufflePopup reverses this and deactivates the popup once the
        // tween completes.
        ShufflePopup.transform.rotation = Quaternion.AngleAxis(224, Vector3.forward);
        dotw.Append(ShufflePopup.transform.DORotate(Vector3.zero, .6f));
        dotw.Join(ShufflePopup.transform.DOScale(1f, .6f));
    }

    public void HideShufflePopup()
    {
        var dotw = DOTween.Sequence();
        dotw.Append(ShufflePopup.transform.DORotate(Vector3.forward * 224f, .6f));
        dotw.Join(ShufflePopup.transform.DOScale(.01f, .6f));
        dotw.OnComplete(() => { ShufflePopup.SetActive(false); });
    }

    public void ShowExplosionChainPopup(Vector3 pos, int length)
    {
        // Each call makes a new popup under the windows root; the world position has its z zeroed
        // and is converted to a screen point with the UI camera before the tween receives it.
        var popup = Instantiate(ExplosionChainPopup, UIMainController.Instance.windowsRoot, false);
        var tween = popup.GetComponent<UIExplosionChainPopupTween>();
        pos.z = 0f;
        pos = UIMainController.Instance.GetUICamera().WorldToScreenPoint(pos);
        tween.pos = pos;
        tween.length = length;
        tween.ShowElement();
    }

    #region state machine methods

    public void ShowTaskPanel(int levelNum, Dictionary<string, KeyValuePair<int, int>> data)
    {
        _taskPanelWindow = UIMainController.Instance.GetWindow<UITaskPanelWindow>("TaskPanel");
        _taskPanelWindow.SetData( data);
        _taskPanelWindow.OpenWindow();
        // After SHOW_TASK_PANEL_TIME seconds mHideTaskPanel schedules CloseWindow for another
        // SHOW_TASK_PANEL_TIME seconds, so with the default of 1 the panel closes about two
        // seconds after opening.
        InvokeHelper.Invoke(mHideTaskPanel, SHOW_TASK_PANEL_TIME);
    }

    public void HideTaskPanel()
    {
        mHideTaskPanel();
    }

    void mHideTaskPanel()
    {
        // Clearing the reference makes repeated calls, such as HideTaskPanel after the delayed
        // call, do nothing.
        if (_taskPanelWindow)
        {
            _taskPanelWindow.Invoke("CloseWindow", SHOW_TASK_PANEL_TIME);
            _taskPanelWindow = null;
        }
    }

    public void OnTaskPanelClosed()
    {
        ShowHUD();
        FieldCamera.Instance.ShowField();
        UIMainController.Instance.UnBlockRaycast();
    }

    public void ShowInventory()
    {
        inventory = true;
        UserPanelTrans.ShowElement();
        SettingsPanelTrans.HideElement();
    }

    public void HideInventory()
    {
        inventory = false;
        UserPanelTrans.HideElement();
        SettingsPanelTrans.ShowElement();
    }

    public void ShowAlice(bool happy, bool eventVisible = false)
    {
        UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice").ShowAlice(happy, eventVisible);
    }

    public void HideAlice(bool happy)
    {
        UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice").HideAlice(happy);
    }

    public void BringAliceToTheForeground()
    {
        var window = UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice");
        if (window)
        {
            window.BringToTheForeground();
        }
    }

    public void ShowBoosterPanel()
    {
        BoosterPanelTrans.ShowElement();
    }

    public void HideBoosterPanel(bool dontRefresh = false)
    {
        // Unless dontRefresh is set, the settings-closed path runs first to deselect boosters and
        // redraw buttons; it also shows the panel, which the next line hides again.
        if (!dontRefresh)
        {
            OnSettingsPressed(false);
        }
        BoosterPanelTrans.HideElement();
    }

    public void EnableBoosterPanel()
    {
        SwapBoosterButton.uiButton.buttonRef.interactable = true;
        HammerBoosterButton.uiButton.buttonRef.interactable = true;
    }

    public void DisableBoosterPanel()
    {
        SwapBoosterButton.uiButton.buttonRef.interactable = false;
        HammerBoosterButton.uiButton.buttonRef.interactable = false;
    }

    public void RefreshBoosterButtons()
    {
        HammerBoosterButton.Refresh();
        SwapBoosterButton.Refresh();
    }

    public void ShowEnergyBar()
    {
        // When hiddenEnergyBar is set the bar stays hidden through ShowHUD as well.
        if (!hiddenEnergyBar)
        {
            EnergyPanelTrans.ShowElement();
        }
    }

    public void HideEnergyBar()
    {
        EnergyPanelTrans.HideElement();
    }

    #endregion

    #region part effect

    public void PlayTPointsPartEffect()
    {
        // The local copy shadows the prefab field; the clone is placed on the tournament points
        // element and destroyed after its particle system's main duration.
        var partEffect = Instantiate(this.partEffect);
        partEffect.transform.position = ProgressPanel.TournamentPoints.transform.position;
        Destroy(partEffect, partEffect.GetComponent<ParticleSystem>().main.duration);
    }

    #endregion

    #endregion
}
