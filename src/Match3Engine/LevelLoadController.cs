/*
 * Switches the app between the garden scene and match-3 play, and decides which level is loaded.
 * StartMatch3Game hides the garden systems, opens the match-3 windows, prepares pools and then
 * picks a level according to SequenceMode. EndMatch3Game reverses those steps and resets
 * SequenceMode to None. Callers choose a mode beforehand through SetLevelSequence or LoadFUELevel.
 * Level XML is read by GetFieldData, which keeps the last parsed field and its balance entry in
 * fields that CreateLevel, GetLevelTasks and the complexity query read.
 */
using Assets.Scripts.Cutscene;
using Match3Engine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Serializable so Unity can store a chip id with its two sprites as inspector data.
	/// </summary>
	[System.Serializable]
	public class TaskSprite
	{
		public int chipId;
		public Sprite sprite;
		public Sprite secSprite;
	}

	public class LevelLoadController : MonoSingleton<LevelLoadController>
	{
		protected override void Init()
		{
			base.Init();
			// Keeps the controller alive across scene loads, so mode and sequence state survive
			// the switch to and from the match-3 scene.
			DontDestroyOnLoad(this);
		}

		public void StartMatch3Game()
		{
			AppUtils.OnMatch3Started();
			GameController.Instance.isMatch3Mode = true;
			ActionManager.Instance.Pause(true);
			GameController.Instance.Characters.DisableCharacters();
			GameController.Instance.GetMainCamera().gameObject.SetActive(false);
			GameController.Instance.Locations.UnloadAllLocationBundles();
			LocationAssetsHolder.Instance.gameObject.SetActive(false);
			var gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			gameUI.HideHUD(UIAnimationMode.Default);
			gameUI.ShowHideIcons(false);
			gameUI.dialogueBubble.Hide();
			ActionManager.Instance.IsCutSceneOpen = true;
			GameController.Instance.GardenSceneGameEventsQueue.IsActive = false;

			// Only after the garden side is paused and hidden are the match-3 root object and its
			// windows shown.
			match3GameObject.SetActive(true);
			UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window").OpenWindow();
			UIMainController.Instance.GetWindow<Match3PopupsRootWindow>("Match3PopupsRoot").OpenWindow();
			SceneLoader.Instance.SceneManagerOnActiveSceneChanged("GardenScene", "Match3Scene");
			AudioAssistant.Instance.PlayMusic("Menu");
			SessionAssistant.Instance.CanMatchingBombs(true);

			// Pools are initialised and precached before StartMatch3, so the field created by
			// LoadLevel can draw pooled objects at once.
			PoolManager.Instance.InitPools();
			PoolManager.Instance.Precache();
			StartMatch3();
		}

		public void EndMatch3Game()
		{
			AppUtils.OnLocationStarted();
			GameController.Instance.isMatch3Mode = false;
			SessionAssistant.Instance.DeInitialize();
			match3GameObject.SetActive(false);
			FieldAssistant.Instance.RemoveFieldImmediately();
			// Sequence counters are cleared here, but _levelSequence is kept; SetLevelSequence
			// replaces it for the next daily run.
			CurrSequenceNum = 0;
			CurrSequenceLength = 0;
			var match3Window = UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window");
			if (match3Window != null)
				match3Window.CloseWindow();
			var popupsRootWindow = UIMainController.Instance.GetWindow<Match3PopupsRootWindow>("Match3PopupsRoot");
			if (popupsRootWindow != null)
				popupsRootWindow.CloseWindow();
			var gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			gameUI.ShowHUD();
			gameUI.ShowHideIcons(true);
			ActionManager.Instance.IsCutSceneOpen = false;
			gameUI.UpdateElements();

			GameController.Instance.GardenSceneGameEventsQueue.IsActive = true;
			LocationAssetsHolder.Instance.gameObject.SetActive(true);
			GameController.Instance.GetMainCamera().gameObject.SetActive(true);
			GameController.Instance.Characters.EnableCharacters();
			ActionManager.Instance.Pause(false);
			AudioAssistant.Instance.StopMusic();
			SceneLoader.Instance.SceneManagerOnActiveSceneChanged("Match3Scene", "GardenScene");
			// Resetting to None makes the next StartMatch3Game use the regular progression level
			// unless a mode is set again first.
			SequenceMode = LevelSequenceMod.None;
			PoolManager.Instance.ClearPools();
		}

		/// <summary>
		/// Chooses the level by mode: None takes the level from GameController, FUE replays the
		/// number stored by LoadFUELevel, daily challenge opens its first sequence level, and
		/// infinity opens a random level.
		/// </summary>
		private void StartMatch3()
		{
			var levelNum = 1;
			switch (SequenceMode)
			{
				case LevelSequenceMod.None:
					levelNum = GameController.Instance.GetMatch3Level();
					LoadLevel(levelNum);
					HUDController.Instance.HideHUD();
					// The lambda captures the local levelNum, so the task panel shows the same
					// level's tasks after the 0.5 delay.
					InvokeHelper.Invoke(() => HUDController.Instance.ShowTaskPanel(levelNum, GetLevelTasks(levelNum)), 0.5f);
					break;
				case LevelSequenceMod.FUEMode:
					levelNum = LoadedLevelNum;
					LoadLevel(levelNum);
					HUDController.Instance.HideHUD();
					InvokeHelper.Invoke(() => HUDController.Instance.ShowTaskPanel(levelNum, GetLevelTasks(levelNum)), 0.5f);
					break;
				case LevelSequenceMod.DailyChallangeMode:
					// Daily levels are not loaded here directly; LoadLevelFromSequence opens the
					// tasks window, which handles the start.
					if (_levelSequence != null && _levelSequence.Length > 0)
						LoadLevelFromSequence(GetSeqFirstLevelNum());
					break;
				case LevelSequenceMod.InfinityMode:
					LoadLevelFromSequenceTournament(GetRandomLevel());
					break;
			}
			// In Production the force-finish button is always off; elsewhere it needs both
			// DebugMode and enableM3ForceFinishButton.
			if (ResourceManager.GetGeneralSettings().environment == GeneralSettings.Environment.Production)
				HUDController.Instance.RefreshFinishButtonStatus(false);
			else
				HUDController.Instance.RefreshFinishButtonStatus(ResourceManager.GetGeneralSettings().DebugMode && ResourceManager.GetGeneralSettings().enableM3ForceFinishButton);
		}

		/// <summary>
		/// match3BG is cleared on every call, and an empty sequence returns early with the new mode
		/// set but the old sequence data left as it was.
		/// </summary>
		public void SetLevelSequence(LevelSequenceMod mod, int[] sequence, int seqLenght = 0, string customMatch3BG = null)
		{
			SequenceMode = mod;
			match3BG = string.Empty;
			if (sequence.Length == 0)
				return;
			switch (SequenceMode)
			{
				case LevelSequenceMod.DailyChallangeMode:
					_levelSequence = sequence;
					CurrSequenceLength = seqLenght;
					// The counter starts at the first level still left in the sequence, not at 1;
					// see GetSeqFirstLevelNum.
					CurrSequenceNum = GetSeqFirstLevelNum();
					match3BG = customMatch3BG;
					break;
				case LevelSequenceMod.InfinityMode:
					_levelSequence = null;
					CurrSequenceLength = 0;
					CurrSequenceNum = 0;
					break;
			}
		}

		public Match3Type Match3Type { get; set; }
		public LevelSequenceMod SequenceMode { get; set; }
		public int CurrSequenceNum { get; set; }
		public int CurrSequenceLength { get; private set; }
		public int LoadedLevelNum { get; private set; }
		public ABLevelData ABLevelData { get; private set; }

		public bool IsSequenceModeSequence() => SequenceMode != LevelSequenceMod.None && SequenceMode != LevelSequenceMod.FUEMode;

		public bool IsSequenceComplete()
		{
			// True once the counter reaches the length, for example level 10 of 10; always false
			// in None and FUE modes.
			return IsSequenceModeSequence() && CurrSequenceNum >= CurrSequenceLength;
		}

		public bool LoadNextLevelFromSequence()
		{
			// Past the last level LoadLevelFromSequence returns false, which is how callers learn
			// the sequence has run out; infinity mode never runs out.
			if (SequenceMode != LevelSequenceMod.InfinityMode)
				return LoadLevelFromSequence(CurrSequenceNum + 1);
			else
				return LoadLevelFromSequenceTournament(GetRandomLevel());
		}

		private int GetRandomLevel()
		{
			return GameController.Instance.GetRandomM3Level();
		}

		public bool RestartLevelSequence() => LoadLevelFromSequence(GetSeqFirstLevelNum());

		/// <summary>
		/// The stored array holds only the last levels of a longer sequence: with length 10 and 4
		/// stored entries the first playable number is 10 - 4 + 1 = 7.
		/// </summary>
		public int GetSeqFirstLevelNum()
		{
			return CurrSequenceLength - _levelSequence.Length + 1;
		}

		public bool LoadLevelFromSequence(int num)
		{
			if (IsSequenceModeSequence() && num > 0 && num <= CurrSequenceLength)
			{
				CurrSequenceNum = num;
				// Maps the sequence number to an array index: with length 10 and 4 entries, number
				// 7 gives index 0 and number 10 gives index 3.
				LoadedLevelNum = _levelSequence[CurrSequenceNum - 1 - (CurrSequenceLength - _levelSequence.Length)];
				var tasksWindow = UIMainController.Instance.GetWindow<UIMatch3TaskAdvancedWindow>("TasksForLevelAdvanced");
				tasksWindow.OpenWindowSequence();
				return true;
			}
			return false;
		}

		public string DebugLevelName { get; set; }
		/// <summary>
		/// The key is set only in daily challenge mode, where it identifies the challenge being
		/// played; in other modes it stays null.
		/// </summary>
		public Match3LevelType Match3LevelType
		{
			get
			{
				string id = null;
				if (SequenceMode == LevelSequenceMod.DailyChallangeMode)
					id = GameController.Instance.DailyChallenges.GetCurrentPlayingChallenge().Id;
				return new Match3LevelType()
				{
					sequenceMode = SequenceMode,
					key = id
				};
			}
		}
		private System.Action<bool> _onComplete;
		/// <summary>
		/// Only stores the mode, level and callback; the level is loaded later, when
		/// StartMatch3Game reaches the FUE branch.
		/// </summary>
		public bool LoadFUELevel(int levelNum, System.Action<bool> onComplete = null)
		{
			SequenceMode = LevelSequenceMod.FUEMode;
			LoadedLevelNum = levelNum;
			_onComplete = onComplete;
			return true;
		}

		public void OnLevelEnd(bool result)
		{
			GameController.Instance.RaiseEvent(new LevelCompletedEventArgs()
			{
				eventType = GameEventType.LevelCompleted,
				type = Match3LevelType,
				id = SessionAssistant.logic.CurrLevelId,
				isCompleted = result
			});
		}

		public void OnFUELevelCompeted(bool res)
		{
			// The callback is cleared after it runs, so each LoadFUELevel call reports its result
			// at most once.
			if (_onComplete != null)
				_onComplete(res);
			_onComplete = null;
		}
		
		public bool LoadLevelFromSequenceTournament(int levelNum)
		{
			if (SequenceMode == LevelSequenceMod.InfinityMode)
			{
				LoadedLevelNum = levelNum;
				var tasksWindow = UIMainController.Instance.GetWindow<UIMatch3TaskAdvancedWindow>("TasksForLevelAdvanced");
				tasksWindow.OpenWindowTournamentSequence();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Reloads whatever LoadedLevelNum holds, which sequence loading and LoadFUELevel set
		/// without building a field.
		/// </summary>
		public void LoadCurrLevel() => LoadLevel(LoadedLevelNum);

		public void LoadLevel(int levelNum)
		{
			AnalyticsController.Instance.TutorialSteps.OnLevelStart(levelNum);
			// LoadedLevelNum is set before the field is built, so task queries during setup read
			// the new level.
			LoadedLevelNum = levelNum;
			CreateLevel(GetFieldData(levelNum));
			SessionAssistant.Instance.StartSession(levelNum);
		}

		public void CreateLevel(Match3Level.FieldData fieldData)
		{
			if (fieldData == null)
				return;
			FixLevelTasks(fieldData);
			Field logicField = new Field(fieldData.width, fieldData.height);
			// Clearing first stops chip types and probabilities from the previous level carrying
			// over into the new one.
			ChipSet.Clear();
			foreach (var f in fieldData.fruits)
			{
				ChipSet.AddChip(f.num, f.probability);
			}
			FieldAssistant.Instance.CreateField(logicField, fieldData);
		}

		public Dictionary<string, KeyValuePair<int, int>> GetCurrLevelTasks()
		{
			return GetLevelTasks(LoadedLevelNum);
		}

		public int GetLevelСomplexity(int levelNum)
		{
			if (levelNum > ResourceManager.GetGameSettings().playableLevelsLimit)
				return -1;
			// When DebugLevelName is empty, the second GetFieldData call returns the cached
			// currFieldData rather than parsing again.
			if (GetFieldData(levelNum) == null)
				return -1;
			return GetFieldData(levelNum).complexity;
		}

		/// <summary>
		/// Keys are localized, pluralized goal texts and values pair a chip or goal id with its
		/// target count; Dictionary.Add throws if two goals yield the same text.
		/// </summary>
		public Dictionary<string, KeyValuePair<int, int>> GetLevelTasks(int levelNum)
		{
			Match3Level.FieldData fieldData = GetFieldData(levelNum);
			var taskSpriteList = new Dictionary<string, KeyValuePair<int, int>>();
			if (fieldData == null)
				return taskSpriteList;

			FixLevelTasks(fieldData);

			if (fieldData.turtleGoal != null)
			{
				// The ids passed in the turtle, snail, jam and lizard entries are fixed values
				// from this method, not taken from the level data.
				taskSpriteList.Add(LocalizationUtils.GetPluralized("CollectTurtle", "Match3", fieldData.turtleGoal.count), new KeyValuePair<int, int>(52, fieldData.turtleGoal.count));
			}
			if (fieldData.snailGoal != null)
			{
				taskSpriteList.Add(LocalizationUtils.GetPluralized("CollectSnail", "Match3", fieldData.snailGoal.count), new KeyValuePair<int, int>(50, fieldData.snailGoal.count));
			}
			if (fieldData.jam != null)
			{
				// Jam adds an entry only for artSkinId below 1 or exactly 1; any higher skin id
				// adds no jam task.
				if (fieldData.jam.artSkinId < 1)
					taskSpriteList.Add(LocalizationUtils.GetPluralized("CollectJam", "Match3", fieldData.jam.total), new KeyValuePair<int, int>(8, fieldData.jam.total));
				else if (fieldData.jam.artSkinId == 1)
					taskSpriteList.Add(LocalizationUtils.GetPluralized("CollectJamBear", "Match3", fieldData.jam.total), new KeyValuePair<int, int>(9, fieldData.jam.total));
			}
			if (fieldData.goal1 != null)
				taskSpriteList.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.goal1.colorId], "Match3", fieldData.goal1.count), new KeyValuePair<int, int>(fieldData.goal1.colorId, fieldData.goal1.count));
			if (fieldData.goal2 != null)
				taskSpriteList.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.goal2.colorId], "Match3", fieldData.goal2.count), new KeyValuePair<int, int>(fieldData.goal2.colorId, fieldData.goal2.count));
			if (fieldData.goal3 != null)
				taskSpriteList.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.goal3.colorId], "Match3", fieldData.goal3.count), new KeyValuePair<int, int>(fieldData.goal3.colorId, fieldData.goal3.count));
			if (fieldData.lizardSettings != null)
				taskSpriteList.Add(LocalizationUtils.GetPluralized("CollectLizards", "Match3", fieldData.lizardSettings.squidLevelTarget), new KeyValuePair<int, int>(15, fieldData.lizardSettings.squidLevelTarget));

			if (fieldData.starGoal1 != null)
				taskSpriteList.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.starGoal1.colorId], "Match3", fieldData.starGoal1.count), new KeyValuePair<int, int>(fieldData.starGoal1.colorId, fieldData.starGoal1.count));
			if (fieldData.starGoal2 != null)
				taskSpriteList.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.starGoal2.colorId], "Match3", fieldData.starGoal2.count), new KeyValuePair<int, int>(fieldData.starGoal2.colorId, fieldData.starGoal2.count));

			// Returns null when the level has no goals, but an empty dictionary when the level
			// data itself could not be loaded.
			return taskSpriteList.Count <= 0 ? null : taskSpriteList;

		}

		public void FixLevelTasks(Match3Level.FieldData fieldData)
		{
			if (fieldData == null)
				return;
			// Only sets the fixedTasks flag; calling it again on the same data changes nothing.
			if (!fieldData.fixedTasks)
			{
				fieldData.fixedTasks = true;
			}
		}

		public Match3Level.LevelBalance currLevelBalance;

		private int[] _levelSequence;
		public int[] debugLevelSequence;

		public Match3Level.FieldData currFieldData;
		private Match3Level.LevelsBalance _levelsBalance;
		public string match3BG;
		public GameObject match3GameObject;

		public Match3Level.FieldData GetFieldData(int levelNum)
		{
			// The balance table loads lazily on first use; if its asset is missing the field stays
			// null and loading is tried again on the next call.
			if (_levelsBalance == null)
			{
				var asset = AssetBundlesLoader.Instance.GetSettingsXMLAsset("match3_levels", null, "Levels/Match3Levels");
				if (asset)
				{
					var levelsLoader = new LevelLoaderXML(new MemoryStream(asset.bytes));
					_levelsBalance = levelsLoader.Load<Match3Level.LevelsBalance>();
				}
			}

			// Builds the id with at least three digits: level 7 becomes "st007" and level 1234
			// becomes "st1234".
			var levelId = "st" + levelNum.ToString("D3");
			// Returns the cached field for a repeated request, unless a debug level name forces a
			// fresh load.
			if (currFieldData != null && currFieldData.LevelId == levelId && string.IsNullOrEmpty(DebugLevelName))
				return currFieldData;
			string resourcePath = "Levels/" + levelId;

			ABLevelData = GameController.Instance.AB.GetABLevelData(levelNum);
			TextAsset levelAsset;

			// The asset source follows a fixed priority: a debug level name first, then the level
			// data from GameController.Instance.AB, then the default "Levels/" path.
			if(!string.IsNullOrEmpty(DebugLevelName))
				levelAsset = AssetBundlesLoader.Instance.GetBundleAssetByName<UnityEngine.TextAsset>("match3_levels", DebugLevelName, true);
			else if(ABLevelData != null)
				levelAsset = ABLevelData.asset.asset;
			else
				levelAsset = AssetBundlesLoader.Instance.GetSettingsXMLAsset("match3_levels", null, resourcePath);

			if (!levelAsset)
			{
				Debug.Log("No such resource: " + resourcePath);
				return null;
			}

			var loader = new LevelLoaderXML(new MemoryStream(levelAsset.bytes));
			var levelData = loader.Load<Match3Level.LevelData>();
			currFieldData = levelData.levelData;
			// The id is stamped onto the parsed data so the cache check above can match it on
			// later calls.
			currFieldData.LevelId = levelId;

			currLevelBalance = null;

			if (!string.IsNullOrEmpty(DebugLevelName))
				currLevelBalance = _levelsBalance.GetLevelBalanceByLevelId(DebugLevelName);
			else
			{
				// The balance entry is looked up by the asset's name first, falling back to the
				// plain level id when no entry exists under that name.
				currLevelBalance = ABLevelData == null ? null : _levelsBalance.GetLevelBalanceByLevelId(ABLevelData.asset.asset.name);

				if(currLevelBalance == null)
					currLevelBalance = _levelsBalance.GetLevelBalanceByLevelId(levelId);
			}
			return currFieldData;
		}
	}
}
