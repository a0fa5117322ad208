using System;
using Assets.Scripts.Core;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Runs the win and fail flow for a match-three level. The property defaults are set in Awake.
    /// </summary>
    public class LevelFinishHandler : MonoBehaviour
    {
        public LevelLogic Logic;
        protected int _finishedLevel;

        public bool ConvertLeftMovesToPowerups { get; set; }

        public bool CheckLevelWasStarted { get; set; }

        /// <summary>
        /// Давать ли награду за прохождения уровня
        /// </summary>
        public bool RewardForLevelComplete { get; set; }

        /// <summary>
        /// Нужно ли тратить энергию по окончании уровня
        /// </summary>
        public bool NonSpentEnergyOnFinish { get; set; }
        
        protected virtual void Awake()
        {
            ConvertLeftMovesToPowerups = true;
            CheckLevelWasStarted = true;
            RewardForLevelComplete = true;
            NonSpentEnergyOnFinish = false;
        }

        public virtual void OnLevelWasFinished(LevelFinishData levelFinishData)
        {
            MonoSingleton<AudioAssistant>.Instance.Shot("YouWin", 0);
            MonoSingleton<AudioAssistant>.Instance.PlayMusic("Menu");

            MonoSingleton<Achievements>.Instance.LevelComleted(levelFinishData.levelNum);
            
            SocialServices.PostLevelToLeaderBoard(levelFinishData.levelNum);

            if (MonoSingleton<FieldAssistant>.Instance.fieldData.photoFragment != null)
            {
                PhotoFragment fragment = MonoSingleton<GameController>.Instance.Journal.GetRandomPhotoFragment();
                if (fragment != null)
                {
                    MonoSingleton<GameController>.Instance.Journal.UnlockPhotoFragment(fragment);
                }
            }
            
            // Old values are read before CompleteMatch3Level, which changes coins and stars.
            int oldCoins = MonoSingleton<GameController>.Instance.GetCoins();
            int oldStars = MonoSingleton<GameController>.Instance.GetStars();

            levelFinishData.oldCoins = oldCoins;
            levelFinishData.oldStars = oldStars;

            //чтобы когда окно только показывается - в HUDe было пока старое значение
            MonoSingleton<HUDController>.Instance.coinsCountTextElement.text = oldCoins.ToString();
            MonoSingleton<HUDController>.Instance.starsCounterTextElement.text = oldStars.ToString();
            // HUD progress updates stay locked so the window can show the rise from the old
            // values.
            MonoSingleton<HUDController>.Instance.LockUpdateProgress(true);
            
            // Read before the level is marked complete and saved, so the tournament and window
            // data use the level that was just played.
            _finishedLevel = MonoSingleton<GameController>.Instance.GetMatch3Level();

            LevelSequenceMod mod = MonoSingleton<LevelLoadController>.Instance.SequenceMode;
            switch (mod)
            {
                case LevelSequenceMod.InfinityMode:
                    MonoSingleton<GameController>.Instance.CompleteMatch3Level(0, levelFinishData.coins, true);
                    MonoSingleton<StorageController>.Instance.Progress.InfM3LevelCompleted = true;
                    break;
                case LevelSequenceMod.FUEMode:
                    MonoSingleton<LevelLoadController>.Instance.OnFUELevelCompeted(true);
                    MonoSingleton<GameController>.Instance.CompleteMatch3Level(0, levelFinishData.coins, true);
                    break;
                default:
                    MonoSingleton<GameController>.Instance.CompleteMatch3Level(1, levelFinishData.coins, false);
                    levelFinishData.addKeys = 1;
                    break;
            }

            MonoSingleton<GameController>.Instance.Match3LevelStarted(false);

            // Progress is saved before any popup opens, so closing the app from a popup keeps the
            // win.
            MonoSingleton<StorageController>.Instance.SaveAll(true);
		    MonoSingleton<LevelLoadController>.Instance.OnLevelEnd(true);

            var complexity = MonoSingleton<LevelLoadController>.Instance.GetLevelСomplexity(levelFinishData.levelNum);
            if (complexity > 0 && MonoSingleton<SocialController>.Instance.IsShareAvailable(SocialShareType.LevelCompleted))
            {
                var shareMotPopup = UIMainController.Instance.GetWindow<UIPopupWindow>("ShareMotivationPopup");
                // The completion window opens only after the share popup closes.
                shareMotPopup.OpenPopup((_)=>
                {
                    OpenLevelCompleteWindow(levelFinishData);
                });
            }
            else
            {
                OpenLevelCompleteWindow(levelFinishData);
            }

            // Tournament data is set right away, even while the share popup is still holding the
            // completion window back.
            var levelCompleteWindow = UIMainController.Instance.GetWindow<UILevelCompleteWindow>("LevelComplete");
            if (levelCompleteWindow.GetM3TournamentPanel() != null)
            {
                levelCompleteWindow.GetM3TournamentPanel().SetData(levelFinishData, _finishedLevel);
            }

            PostTPoints();

            SessionAssistant.logic.AnalyticsCollector.OnLevelComplete(levelFinishData);
        }

        protected void PostTPoints()
        {
            TournamentSettings settings = ResourceManager.GetTournamentSettings();

            // No points are posted when tournaments are off or the level is below the minimum.
            if (!settings.disableTournaments && _finishedLevel >= settings.minM3LevelForTournaments)
            {
                int tpoints = SessionAssistant.logic.TournamentPoints;
                UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
                window.SetAddedTPointsCount(tpoints);

                MonoSingleton<GameController>.Instance.M3Tournaments.PostScore (
                    tpoints,
                    () => {
                        Debug.Log ("GameController.Instance.M3Tournaments.PostScore result");
                    }
                );
            }
        }

        public virtual void OnLevelWasFailed()
        {
            // Only move-limited levels offer more moves; timer levels just log an error.
            if (!Logic.IsTimerSession)
            {
                var msgWindow = UIMainController.Instance.GetWindow<UIOutOfMovesWindow>("OutOfMoves");
                if (Logic is CollectLevelLogic)
                {
                    msgWindow.SetData((Logic as CollectLevelLogic).Collecting, (Logic as CollectLevelLogic).FailsCount);
                }

                msgWindow.OpenWindow();
            }
            else
            {
                Debug.LogError("TIME UP WINDOW HAS BEEN DELETED");
            }
        }

        void OpenLevelCompleteWindow(LevelFinishData levelFinishData)
        {
            var levelCompleteWindow = UIMainController.Instance.GetWindow<UILevelCompleteWindow>("LevelComplete");
            levelCompleteWindow.SetData(levelFinishData, _finishedLevel);
            levelCompleteWindow.OpenWindow();
        }
    }
}
