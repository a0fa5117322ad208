using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// The meta-game hub: the player's progress, currencies, hearts and boosters (all kept in
/// StorageController's SavesData), the game event bus and the garden's holders.
/// </summary>
public class GameController : MonoSingleton<GameController>
{
	[SerializeField]
	private Camera _mainCamera;

	private bool _isMatch3Mode;

	private readonly HashSet<BoosterType> _selectedBoosters = new HashSet<BoosterType>();

	private readonly List<IGameUnit> _gameUnits = new List<IGameUnit>();

	public CharactersController Characters = new CharactersController();

	public GameEventsQueue GardenSceneGameEventsQueue = new GameEventsQueue();

	public ABController AB = new ABController();

	public JournalController Journal = new JournalController();

	public M3Tournaments M3Tournaments = new M3Tournaments();

	public AdsController Ads = new AdsController();

	public GameResourcesController GameResources = new GameResourcesController();

	public DailyChallengeSystem DailyChallenges = new DailyChallengeSystem();

	public Assets.Scripts.Roulette.RouletteController Roulette = new Assets.Scripts.Roulette.RouletteController();

	public UINotificationsController UINotifications = new UINotificationsController();

	public InviteController Invites = new InviteController();

	public GardenFUEController FUE = new GardenFUEController();

	public LocationController Locations = new LocationController();

	public SpecialOffersController SpecialOffers = new SpecialOffersController();

	public SpecialEventsController SpecialEvents;

	/// <summary>
	/// Raised when the location bundles have been loaded into the scene.
	/// </summary>
	public Action OnLocationAssetsLoad;

	public PNRewardController PN = new PNRewardController();

	public MagicBoxController MagicBox = new MagicBoxController();

	public MyPetsController MyPets = new MyPetsController();

	public MyShopController MyShop = new MyShopController();

	public PlantationController Plantation = new PlantationController();

	private readonly List<Action> _gardenLoadActions = new List<Action>();

	public bool GameStarted { get; private set; }

	/// <summary>
	/// The player has seen the popup that says the playable levels are over (saved).
	/// </summary>
	public bool IsRestrictedPopUpShownOneTime
	{
		get { return Progress.RestrictedPopUpShown; }
		set { Progress.RestrictedPopUpShown = value; StorageController.Instance.SaveAll(); }
	}

	private static SavesData Saves { get { return StorageController.Instance.SavesData; } }

	private static ProgressData Progress { get { return Saves.Progress; } }

	private static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

	/// <summary>
	/// Leaving the match-3 game while a started level is still in progress costs a heart.
	/// </summary>
	public bool isMatch3Mode
	{
		get { return _isMatch3Mode; }
		set
		{
			if (_isMatch3Mode && !value && Progress.M3LevelInProgress)
			{
				SubstractHeart();
				Match3LevelStarted(false);
				StorageController.Instance.SaveAll();
			}
			_isMatch3Mode = value;
		}
	}

	protected override void Init()
	{
		base.Init();
		GameStarted = true;
		UINotifications.Init();
		// The platform sends its low-memory warnings to the handler's object by name.
		_ = MemoryWarningHandler.Instance;
		AddGameUnit(UINotifications);
		AddGameUnit(Invites);
		SpecialEvents = new SpecialEventsController();
		AddGameUnit(SpecialEvents);
		// A level that was still in progress when the game was left is a lost level.
		if (Progress.M3LevelInProgress)
		{
			SubstractHeart();
			Match3LevelStarted(false);
			StorageController.Instance.SaveAll();
		}
	}

	/// <summary>
	/// Moves the garden's event queue on once the running event has finished.
	/// </summary>
	private void Update()
	{
		GardenSceneGameEventsQueue.Process();
		CheckConnectionStatus();
	}

	/// <summary>
	/// The saved progress is in place once the scene has woken: the game's parts and the open windows hear ProgressLoaded.
	/// </summary>
	private void Start()
	{
		_isOnline = GameServer.Instance.IsOnline();
		RaiseEvent(new GameEventArgs { eventType = GameEventType.ProgressLoaded });
		if (UIMainController.HasInstance())
		{
			UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs { eventType = UIEventType.ProgressLoaded });
		}
		// The garden's location bundles load once the progress is in; OnLocationAssetsLoad tells when they are in the scene.
		Locations.LoadLocationAssets();
	}

	private bool _isOnline;

	/// <summary>
	/// Tells the game's parts and the open windows when the server connection is lost or comes back.
	/// </summary>
	private void CheckConnectionStatus()
	{
		bool isOnline = GameServer.Instance.IsOnline();
		if (isOnline == _isOnline)
			return;
		_isOnline = isOnline;
		RaiseEvent(new ConnectionStatusChangedGameEventArgs { eventType = GameEventType.ConnectionStatusChanged, isOnline = isOnline });
		if (UIMainController.HasInstance())
		{
			UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs { eventType = UIEventType.ConnectionStatusChanged });
		}
	}

	public Camera GetMainCamera()
	{
		return _mainCamera != null ? _mainCamera : Camera.main;
	}

	public ProgressData GetProgress()
	{
		return Progress;
	}

	#region Events
	public void AddGameUnit(IGameUnit unit)
	{
		if (!_gameUnits.Contains(unit))
		{
			_gameUnits.Add(unit);
		}
	}

	public void OnLevelChanged(string levelName)
	{
		foreach (var unit in _gameUnits.ToArray())
		{
			unit.OnLevelChanged(levelName);
		}
		if (levelName == "GardenScene")
		{
			var actions = _gardenLoadActions.ToArray();
			_gardenLoadActions.Clear();
			foreach (var action in actions)
			{
				action();
			}
		}
	}

	/// <summary>
	/// Runs the action the next time the garden scene loads.
	/// </summary>
	public void AddActionOnGardenLoad(Action action)
	{
		_gardenLoadActions.Add(action);
	}

	/// <summary>
	/// Runs the action at once in the garden, or once the garden loads in match-3 mode.
	/// </summary>
	public void AddActionOnGardenLoadOrInvoke(Action action)
	{
		if (isMatch3Mode)
		{
			AddActionOnGardenLoad(action);
		}
		else
		{
			action();
		}
	}

	public void RaiseEvent(GameEventArgs args)
	{
		foreach (var unit in _gameUnits.ToArray())
		{
			unit.OnGameEvent(args);
		}
	}
	#endregion

	#region Match3 progress
	public int GetMatch3Level()
	{
		return Progress.Match3Level;
	}

	/// <summary>
	/// A random level among those the player has already passed (the first one when none is).
	/// </summary>
	public int GetRandomM3Level()
	{
		int passed = Mathf.Min(Progress.Match3Level - 1, ResourceManager.GetGameSettings().playableLevelsLimit);
		return passed < 1 ? 1 : UnityEngine.Random.Range(1, passed + 1);
	}

	/// <summary>
	/// Credits a won level: the coins, the stars, and moves the player on to the next level unless
	/// it was a replayed (infinity or tutorial) level.
	/// </summary>
	public void CompleteMatch3Level(int stars, int coins, bool replayedLevel)
	{
		AddCoins(coins);
		Progress.Stars += stars;
		Progress.LosingStreak = 0;
		if (!replayedLevel)
		{
			Progress.Match3Level++;
		}
	}

	public void Match3LevelStarted(bool started)
	{
		Progress.M3LevelInProgress = started;
	}

	public bool IsTournamentEnabled()
	{
		return !ResourceManager.GetTournamentSettings().disableTournaments && IsUserReadyForTournaments();
	}

	/// <summary>
	/// Ends an unlimited-hearts period whose time is over.
	/// </summary>
	public void CheckReliableInfinityHearts()
	{
		if (Progress.NotLoseHeartsUntil != 0 && Progress.NotLoseHeartsUntil <= Now)
		{
			Progress.NotLoseHeartsUntil = 0;
			StorageController.Instance.SaveAll();
		}
	}

	public bool IsUserReadyForTournaments()
	{
		var settings = ResourceManager.GetTournamentSettings();
		return !settings.disableTournaments && GetMatch3Level() >= settings.minM3LevelForTournaments;
	}
	#endregion

	#region Currencies
	public int GetCoins()
	{
		return Progress.Coins;
	}

	public int GetStars()
	{
		return Progress.Stars;
	}

	public int GetFrendies()
	{
		return Saves.GR.GetResourceAmount(GameResourceType.Frendies);
	}

	public void AddCoins(int amount)
	{
		Progress.Coins += amount;
	}

	/// <summary>
	/// Adds coins earned (notPurchase) or bought, saving unless ignoreSave and telling the open
	/// windows when refreshUI.
	/// </summary>
	public void AddCoins(int amount, bool notPurchase, bool ignoreSave, bool refreshUI)
	{
		AddCoins(amount);
		AfterCurrencyChange(UIEventType.CoinsUpdated, ignoreSave, refreshUI, Progress.Coins);
	}

	/// <summary>
	/// Keys are the stars that open quests.
	/// </summary>
	public void AddKeys(int amount, bool ignoreSave, bool refreshUI)
	{
		Progress.Stars += amount;
		AfterCurrencyChange(UIEventType.StarsUpdated, ignoreSave, refreshUI);
	}

	public void AddFrendies(int amount)
	{
		Saves.GR.AddResources(GameResourceType.Frendies, amount);
		AfterCurrencyChange(UIEventType.FrendiesUpdated, false, true, GetFrendies());
	}

	/// <summary>
	/// Shows the current frendies on the open windows.
	/// </summary>
	public void UpdateFriendies()
	{
		AfterCurrencyChange(UIEventType.FrendiesUpdated, true, true, GetFrendies());
	}

	private static void AfterCurrencyChange(UIEventType uiEvent, bool ignoreSave, bool refreshUI, int newValue = 0)
	{
		if (!ignoreSave)
		{
			StorageController.Instance.SaveAll();
		}
		if (refreshUI && UIMainController.HasInstance())
		{
			UIMainController.Instance.NotifyActiveWindows(new UIEventsValueChangedArgs() { eventType = uiEvent, NewValue = newValue });
		}
	}

	public bool TrySpendCoins(int amount, bool save)
	{
		if (amount < 0 || Progress.Coins < amount)
		{
			return false;
		}
		Progress.Coins -= amount;
		if (save)
		{
			StorageController.Instance.SaveAll();
		}
		return true;
	}
	#endregion

	#region Hearts
	private static int RecoverySeconds { get { return Mathf.Max(1, ResourceManager.GetGameSettings().heartRecoverySeconds); } }

	/// <summary>
	/// Adds the hearts recovered since the recovery timer started, one every RecoverySeconds, up to maxHearts.
	/// </summary>
	private void UpdateHearts()
	{
		int max = ResourceManager.GetGameSettings().maxHearts;
		if (Progress.Hearts >= max)
		{
			Progress.HeartRecoveryStart = 0;
			return;
		}
		if (Progress.HeartRecoveryStart <= 0)
		{
			Progress.HeartRecoveryStart = Now;
		}
		int recovered = (Now - Progress.HeartRecoveryStart) / RecoverySeconds;
		if (recovered > 0)
		{
			Progress.Hearts = Mathf.Min(max, Progress.Hearts + recovered);
			Progress.HeartRecoveryStart = Progress.Hearts >= max ? 0 : Progress.HeartRecoveryStart + recovered * RecoverySeconds;
		}
	}

	public int GetHearts()
	{
		UpdateHearts();
		return Progress.Hearts;
	}

	public bool IsHeartsLimitReached()
	{
		return GetHearts() >= ResourceManager.GetGameSettings().maxHearts;
	}

	/// <summary>
	/// Seconds until the next heart comes back; 0 when hearts are full.
	/// </summary>
	public int GetHeartRecoveryTimeLeft()
	{
		UpdateHearts();
		return Progress.HeartRecoveryStart <= 0 ? 0 : Mathf.Max(0, Progress.HeartRecoveryStart + RecoverySeconds - Now);
	}

	/// <summary>
	/// Seconds left of the unlimited-hearts period.
	/// </summary>
	public int GetTimeLeftNotLoseHearts()
	{
		return Mathf.Max(0, Progress.NotLoseHeartsUntil - Now);
	}

	/// <summary>
	/// Hearts are spent only outside an unlimited-hearts period.
	/// </summary>
	public bool CanSubstractHeart()
	{
		return GetTimeLeftNotLoseHearts() <= 0;
	}

	public void AddHearts(int amount)
	{
		UpdateHearts();
		Progress.Hearts += amount;
		UpdateHearts();
		AfterCurrencyChange(UIEventType.HeartsUpdated, false, true);
	}

	/// <summary>
	/// Fills the hearts up to maxHearts.
	/// </summary>
	public void RefillHearts()
	{
		Progress.Hearts = Mathf.Max(Progress.Hearts, ResourceManager.GetGameSettings().maxHearts);
		UpdateHearts();
		AfterCurrencyChange(UIEventType.HeartsUpdated, false, true);
	}

	/// <summary>
	/// Extends the unlimited-hearts period by amount units of secondsPerUnit seconds each.
	/// </summary>
	public void AddHoursNotLoseHearts(int amount, int secondsPerUnit)
	{
		Progress.NotLoseHeartsUntil = Mathf.Max(Progress.NotLoseHeartsUntil, Now) + amount * secondsPerUnit;
		AfterCurrencyChange(UIEventType.HeartsUpdated, false, true);
	}

	public void SubstractHeart()
	{
		if (!CanSubstractHeart())
		{
			return;
		}
		UpdateHearts();
		if (Progress.Hearts > 0)
		{
			Progress.Hearts--;
		}
		UpdateHearts();
		Progress.LosingStreak++;
	}
	#endregion

	#region Boosters
	public int GetBoosterCount(BoosterType type)
	{
		return Saves.GetBoosterCount(type);
	}

	public void AddBooster(BoosterType type, int amount)
	{
		Saves.SetBoosterCount(type, Mathf.Max(0, GetBoosterCount(type) + amount));
		StorageController.Instance.SaveAll();
	}

	/// <summary>
	/// Takes one booster from the stock and saves; false when there is none.
	/// </summary>
	public bool UseBooster(BoosterType type)
	{
		int count = GetBoosterCount(type);
		if (count <= 0)
		{
			return false;
		}
		Saves.SetBoosterCount(type, count - 1);
		StorageController.Instance.SaveAll();
		return true;
	}

	public bool IsBoosterSelected(BoosterType type)
	{
		return _selectedBoosters.Contains(type);
	}

	public void SelectBooster(BoosterType type)
	{
		_selectedBoosters.Add(type);
	}

	public void DeselectBooster(BoosterType type)
	{
		_selectedBoosters.Remove(type);
	}

	public void ClearSelectedBoosters()
	{
		_selectedBoosters.Clear();
	}

	public bool IsBoosterLocked(BoosterType type)
	{
		return GetMatch3Level() < ResourceManager.GetGameSettings().GetBoosterMinMatch3Level(type);
	}

	/// <summary>
	/// Buys boosters for coins at the settings' price each; false when the coins do not suffice.
	/// </summary>
	public bool TryBuyBoosters(BoosterType type, int amount, bool save)
	{
		if (amount <= 0 || !TrySpendCoins(amount * ResourceManager.GetGameSettings().GetBoosterPrice(type), false))
		{
			return false;
		}
		AddBooster(type, amount);
		GameResources.AddBoughtBoosters(type, amount);
		if (HUDController.HasInstance)
		{
			HUDController.Instance.UpdateCoinsCount();
		}
		if (save)
		{
			StorageController.Instance.SaveAll();
		}
		return true;
	}
	#endregion
}//EndOfclass
