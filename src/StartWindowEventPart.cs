/*
 * Event part that shows an introductory window once per event. On progress load, level completion
 * or quest completion it checks the saved Started flag. If the flag is unset, it loads the window
 * prefab and queues a popup that opens the window and only then sets the flag. UpdateData writes
 * the flag back to the Started bit of the save item, and IsStarted reports it.
 */
using UnityEngine;

public class StartWindowEventPart: EventPart
{
    [SerializeField]
    private AssetBundleGameObject _window;

    private bool _isStarted;

    public override void OnInit()
    {
    }

    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);

        switch (args.eventType)
        {
            case GameEventType.LevelCompleted:
            case GameEventType.ProgressLoaded:
            case GameEventType.QuestCompleted:
                CheckFUE();
                break;
        }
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

    public override bool IsStarted()
    {
        return _isStarted;
    }

    private void CheckFUE()
    {
        if (!_isStarted)
        {
            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            // A null window name queues nothing, so the next matching game event tries again.
            string windowName = UIMainController.Instance.LoadWindowByPrefab(_window.GetSource(), true, gameWindow);

            if (windowName != null)
            {
                // Keyed, so the popup is queued once while _isStarted stays false until it actually
                // opens.
                GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UISpecialEventWindow>(windowName, (eventWindow) =>
                {
                    eventWindow.OpenWindow(EventItem);
                    // Set only when the popup opens, so a save made before then keeps the flag
                    // false.
                    _isStarted = true;
                }, GameEventsPriority.Normal, "fue_" + EventItem.id));
            }
        }
    }
}
