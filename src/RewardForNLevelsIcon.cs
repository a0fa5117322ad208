/*
 * Icon part for a reward-for-levels event that opens the event window, first on its own and then
 * on click. Until the window has been opened once, level completion, progress loading and quest
 * completion each queue it at normal priority under an fue_ key; opening it sets the started flag,
 * which is saved in the part flags and reported by IsStarted. Clicks queue the same window at
 * highest priority.
 */
using UnityEngine;

public class RewardForNLevelsIcon : IconPart
{
    [Header("Window")]
    [SerializeField]
    private AssetBundleGameObject _window;

    private bool _isStarted;

    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);

        // Checked on several triggers. Until the window opens, the popup stays queued once, by its
        // key.
        switch (args.eventType)
        {
            case GameEventType.LevelCompleted:
            case GameEventType.ProgressLoaded:
            case GameEventType.QuestCompleted:
                CheckFUE();
                break;
        }
    }

    public override void OnIconClick()
    {
        base.OnIconClick();

        UIGameWindow uiGameWindow =
            UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        // A null name means the window could not be loaded, and nothing is queued.
        string windowPrefabName = UIMainController.Instance.LoadWindowByPrefab(_window.GetSource(), true, uiGameWindow);

        if (windowPrefabName != null)
        {
            GameController.Instance.GardenSceneGameEventsQueue.Enqueue(
                new ShowPopupGameEvent<UISpecialEventWindow>(
                    windowPrefabName, (x) => {
                        x.OpenWindow(EventItem);
                    }, GameEventsPriority.Highest));
        }
    }

    public override string GetIconLocalizedText()
    {
        RewardForNLevelsPart part = EventItem.GetPart<RewardForNLevelsPart>();

        // Without a RewardForNLevelsPart the base text, an empty string, is shown.
        if (part == null)
            return base.GetIconLocalizedText();

        // For example, progress 3 with levelCount 10 shows 3/10.
        return string.Format("{0}/{1}", part.Progress, part.levelCount);
    }

    public override void ApplyData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.ApplyData(specialEventSaveItem);

        _isStarted = specialEventSaveItem.CheckPartFlags(PartsFlags.Started);
    }

    public override void UpdateData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.UpdateData(specialEventSaveItem);

        specialEventSaveItem.SetPartFlags(PartsFlags.Started, _isStarted);
    }

    /// <summary>
    /// Until the window has opened, this keeps the owning SpecialEventItem reporting not started,
    /// so its StartEvent runs again on later calls.
    /// </summary>
    public override bool IsStarted()
    {
        return _isStarted;
    }

    private void CheckFUE()
    {
        if (!_isStarted)
        {
            UIGameWindow uiGameWindow =
                UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            string windowPrefabName = UIMainController.Instance.LoadWindowByPrefab(_window.GetSource(), true, uiGameWindow);

            if (windowPrefabName != null)
            {
                GameController.Instance.GardenSceneGameEventsQueue.Enqueue(
                    new ShowPopupGameEvent<UISpecialEventWindow>(
                        windowPrefabName, (x) => {
                            x.OpenWindow(EventItem);
                            // Set only inside the callback, so the flag changes when the window
                            // actually opens, not when it is queued.
                            _isStarted = true;
                        }, GameEventsPriority.Normal, "fue_" + EventItem.id));
            }
        }
    }
}
