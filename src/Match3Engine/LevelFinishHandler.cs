/*
 * Runs the win and loss flows of a match-3 level. On a win, it plays sounds, records achievements
 * and leaderboard data, and may unlock a photo fragment. It snapshots the old coins and stars,
 * completes the level according to the sequence mode and saves. It then opens the level-complete
 * window, either directly or after a share popup, and posts tournament points. On a loss, it opens
 * the out-of-moves window with the goal progress.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;

namespace Match3Engine
{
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
            // Defaults applied in Awake. Subclasses that override Awake must call the base to keep
            // them.
            ConvertLeftMovesToPowerups = true;
            CheckLevelWasStarted = true;
            RewardForLevelComplete = true;
            NonSpentEnergyOnFinish = false;
        }

        /// <summary>
        /// levelFinishData is a copy. The old coins, stars and keys set below reach the windows and
        /// analytics only through this local value.
        /// </summary>
        public virtual void OnLevelWasFinished(LevelFinishData levelFinishData)
        {
            AudioAssistant.Instance.Shot("YouWin", 0);
            AudioAssistant.Instance.PlayMusic("Menu");

            Achievements.Instance.LevelComleted(levelFinishData.levelNum);
            
            SocialServices.PostLevelToLeaderBoard(levelFinishData.levelNum);

            if (FieldAssistant.Instance.fieldData.photoFragment != null)
            {
                PhotoFragment fragment = GameController.Instance.Journal.GetRandomPhotoFragment();
                if (fragment != null)
                {
                    GameController.Instance.Journal.UnlockPhotoFragment(fragment);
                }
            }
            
            // The balances are read before CompleteMatch3Level, so they hold the values from
            // before this level's reward.
            int oldCoins = GameController.Instance.GetCoins();
            int oldStars = GameController.Instance.GetStars();

            levelFinishData.oldCoins = oldCoins;
            levelFinishData.oldStars = oldStars;

            //чтобы когда окно только показывается - в HUDe было пока старое значение
            HUDController.Instance.coinsCountTextElement.text = oldCoins.ToString();
            HUDController.Instance.starsCounterTextElement.text = oldStars.ToString();
            // The HUD is frozen at the old values while the window opens.
            HUDController.Instance.LockUpdateProgress(true);
            
            // The level number is taken before completion is recorded.
            _finishedLevel = GameController.Instance.GetMatch3Level();

            LevelSequenceMod mod = LevelLoadController.Instance.SequenceMode;
            switch (mod)
            {
                case LevelSequenceMod.InfinityMode:
                    // Infinity mode completes with a first argument of 0 and a flag of true, and
                    // marks the infinity level done.
                    GameController.Instance.CompleteMatch3Level(0, levelFinishData.coins, true);
                    StorageController.Instance.Progress.InfM3LevelCompleted = true;
                    break;
                case LevelSequenceMod.FUEMode:
                    LevelLoadController.Instance.OnFUELevelCompeted(true);
                    GameController.Instance.CompleteMatch3Level(0, levelFinishData.coins, true);
                    break;
                default:
                    // The default sequence passes 1 and false, and only this branch grants one
                    // key.
                    GameController.Instance.CompleteMatch3Level(1, levelFinishData.coins, false);
                    levelFinishData.addKeys = 1;
                    break;
            }

            GameController.Instance.Match3LevelStarted(false);

            StorageController.Instance.SaveAll(true);
		    LevelLoadController.Instance.OnLevelEnd(true);

            var complexity = LevelLoadController.Instance.GetLevelСomplexity(levelFinishData.levelNum);
            // When the share popup opens, the level-complete window waits for its callback.
            // Otherwise it opens at once.
            if (complexity > 0 && SocialController.Instance.IsShareAvailable(SocialShareType.LevelCompleted))
            {
                var shareMotPopup = UIMainController.Instance.GetWindow<UIPopupWindow>("ShareMotivationPopup");
                shareMotPopup.OpenPopup((_)=>
                {
                    OpenLevelCompleteWindow(levelFinishData);
                });
            }
            else
            {
                OpenLevelCompleteWindow(levelFinishData);
            }

            var levelCompleteWindow = UIMainController.Instance.GetWindow<UILevelCompleteWindow>("LevelComplete");
            // The tournament panel is filled right away, even when the window is still waiting
            // behind the share popup.
            if (levelCompleteWindow.GetM3TournamentPanel() != null)
            {
                levelCompleteWindow.GetM3TournamentPanel().SetData(levelFinishData, _finishedLevel);
            }

            PostTPoints();

            SessionAssistant.logic.AnalyticsCollector.OnLevelComplete(levelFinishData);
        }

        /// <summary>
        /// Skipped when tournaments are disabled or the finished level is below the minimum.
        /// Otherwise it shows the points in the game UI and posts them, and the callback only logs.
        /// </summary>
        protected void PostTPoints()
        {
            TournamentSettings settings = ResourceManager.GetTournamentSettings();

            if (!settings.disableTournaments && _finishedLevel >= settings.minM3LevelForTournaments)
            {
                int tpoints = SessionAssistant.logic.TournamentPoints;
                UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
                window.SetAddedTPointsCount(tpoints);

                GameController.Instance.M3Tournaments.PostScore (
                    tpoints,
                    () => {
                        Debug.Log ("GameController.Instance.M3Tournaments.PostScore result");
                    }
                );
            }
        }

        /// <summary>
        /// Timer sessions show no window and only log an error. For collect levels, the
        /// out-of-moves window also gets the goals and the fail count.
        /// </summary>
        public virtual void OnLevelWasFailed()
        {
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

        /// <summary>
        /// Fills the window with the finish data and the level number captured earlier, then opens
        /// it.
        /// </summary>
        void OpenLevelCompleteWindow(LevelFinishData levelFinishData)
        {
            var levelCompleteWindow = UIMainController.Instance.GetWindow<UILevelCompleteWindow>("LevelComplete");
            levelCompleteWindow.SetData(levelFinishData, _finishedLevel);
            levelCompleteWindow.OpenWindow();
        }
    }
}
