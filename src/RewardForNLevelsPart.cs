/*
 * Event part that counts completed match-3 levels whose type passes any of its filters. When the
 * count reaches levelCount, it queues the reward window and prepares the reward list. Progress is
 * restored from the event save item and written back to it. TakeReward resets Progress to zero and
 * then asks the controller to re-check events. The reward check also runs on progress load, so a
 * target reached before a restart still shows the window.
 */
using System.Linq;
using UnityEngine;

public class RewardForNLevelsPart : RewardEventPart
{
    [Header("Reward window")]
    [SerializeField]
    private AssetBundleGameObject _rewardWindow;

    /// <summary>
    /// Target count; a value of 0 or less lets every check pass.
    /// </summary>
    public int levelCount;

    public Match3LevelType[] typesFilter;

    public int Progress { get; private set; }

    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);

        switch (args.eventType)
        {
            case GameEventType.ProgressLoaded:
                CheckForReward();
                break;
            case GameEventType.LevelCompleted:
                var levelCompletedArgs = args as LevelCompletedEventArgs;
                OnLevelCompleted(levelCompletedArgs);
                break;
        }
    }

    public override void ApplyData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.ApplyData(specialEventSaveItem);

        Progress = specialEventSaveItem.levelsCompleted;
    }

    public override void UpdateData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.UpdateData(specialEventSaveItem);

        specialEventSaveItem.levelsCompleted = Progress;
    }

    public override RewardsList TakeReward()
    {
        var rewards = base.TakeReward();

        Progress = 0;

        GameController.Instance.SpecialEvents.UpdateEvents();

        return rewards;
    }

    public void OnPopupAction()
    {
        // Starts a match-3 level if any filter has no sequence mode; otherwise it only logs an
        // error.
        bool hasNoSequence = typesFilter.Any(x => x.sequenceMode == Match3Engine.LevelSequenceMod.None);
        if (hasNoSequence)
        {
            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            gameWindow.OnStartMatch3ButtonClick(true);
        }
        else
            Debug.LogError("Sequence mode is not supported!");
    }

    private void OnLevelCompleted(LevelCompletedEventArgs levelCompletedArgs)
    {
        // Levels completed before the event starts do not count.
        if (!EventItem.IsStarted())
        {
            return;
        }

        if (levelCompletedArgs.isCompleted)
        {
            // A level counts once, even when several filters match it.
            for (int i = 0; i < typesFilter.Length; i++)
            {
                if (typesFilter[i].CheckFilter(levelCompletedArgs.type))
                {
                    IncrementProgress();
                    break;
                }
            }
        }
    }

    private void IncrementProgress()
    {
        Progress++;

        CheckForReward();
    }

    private void CheckForReward()
    {
        // Once the target is reached, every further completion or progress load queues the window
        // again until TakeReward resets Progress.
        if (Progress >= levelCount)
        {
            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            string windowName = UIMainController.Instance.LoadWindowByPrefab(_rewardWindow.GetSource(), true, gameWindow);

            if (windowName != null)
            {
                GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UISpecialEventWindow>(windowName, (eventWindow) =>
                {
                    eventWindow.OpenWindow(EventItem);
                }, GameEventsPriority.Normal));
            }

            // Builds the rewards list only when none is already waiting, so repeated checks do not
            // build it twice.
            if (!IsRewardWaiting())
                GetRewardsList();
        }
    }
}
