/*
 * Gathers analytics for one match-3 level run. Constructed with the level logic, it records the
 * start time and field mechanics in OnLevelStart, then accumulates counters from gameplay
 * callbacks such as refills, lizard returns, boosters, energy, tiles, bombs, fruit mixes and
 * tutorial steps. On completion or failure it builds a LevelEndAnalyticsData and sends it to
 * AnalyticsController. Deposit and ad-view figures are read just before the end event and cleared
 * at their source. CacheMovesCount must run before the end event, because moves left and moves
 * spent come from that snapshot.
 */
using System;
using System.Linq;
using Match3Engine;
using System.Collections.Generic;
using Match3Engine.FUE;
using Assets.Scripts.Core;
using UnityEngine;

public class Match3LevelAnalyticsCollector
{
	private Dictionary<BoosterType, int> _boostsUsage = new Dictionary<BoosterType, int>();
	private LevelLogic _levelLogic;
	private CollectLevelLogic.CollectingProgressData[] _collectData;
	private float _analyticsStartTime;
	private int _turnsRefillCount;
	private int _returnLizardCount;
	private bool _enabled;
	private int _m3LevelId;
	private string _challengeId;
	private int _boostersUsed;
	private int _refillCount;
	private int _movesAdded;
	private float _timeAdded;
	private int _coinsSpent;
	private int _coinsSpentConverted;
	private int _coinsEarned;
	private int _keysEarned;
	private int _depositsCount;
	private bool _newDepositor;
	private float _gross;
	private bool _isDepositor;
	private int _rewardedVideoViews;
	private int _losingStreak;
	private int _tilesCollected;
	private int _bombsExploded;
	private int _fruitmixesUsed;
	private string _mechString;
	private int _cachedMovesCount;
	private bool _isTutorial;
	private int _energyCounter;
	private LevelSequenceMod _sequenceMode;
    private string _fueKey;

    public Match3LevelAnalyticsCollector(LevelLogic levelLogic)
	{
		_levelLogic = levelLogic;
		_sequenceMode = LevelLoadController.Instance.SequenceMode;
		_enabled = true;
		_challengeId = AnalyticsUtils.GetChallengeId();
		_m3LevelId = _levelLogic.CurrLevelId;
		// Daily challenge runs report a losing streak of 0, while other modes take the stored
		// streak.
		_losingStreak = LevelLoadController.Instance.SequenceMode == LevelSequenceMod.DailyChallangeMode ? 0 : StorageController.Instance.Progress.LosingStreak;
	}

	private int TotalTries
	{
		get
		{
			// Tries are refills plus lizard returns, so 2 refills and 1 return give 3.
			return _turnsRefillCount + _returnLizardCount;
		}
	}

	public void OnLevelStart()
	{
		// The start time feeds durationSeconds at level end, truncated to whole seconds.
		_analyticsStartTime = Time.time;

		TrackLevelStart();

		// Mechanics
		MechanicsCollector mechCollector = new MechanicsCollector();
		mechCollector.CollectMechanics(FieldAssistant.Instance.fieldData);
		_mechString = mechCollector.MechanicsToString();

		// Only collect-type levels keep their collecting targets. Otherwise _collectData stays
		// null and the end data has no collect progress.
		CollectLevelLogic collectLogic = _levelLogic as CollectLevelLogic;
		if (collectLogic != null)
		{
			_collectData = collectLogic.Collecting;
		}
	}
	
	public void OnLevelComplete()
	{
		// Deposit and ad figures must be refreshed before tracking, because the end data copies
		// them.
		UpdateDepositsCount();
		UpdateAdsViewCount();
		TrackLevelCompleted();
	}

	public void OnLevelComplete(LevelFinishData lfd)
	{
		// Coins and keys are stored before tracking, because the end data reads them.
		_coinsEarned = lfd.coins;
		_keysEarned = lfd.addKeys;
		UpdateDepositsCount();
		UpdateAdsViewCount();
		TrackLevelCompleted();
	}

	public void OnLevelFail()
	{
		UpdateDepositsCount();
		UpdateAdsViewCount();
		TrackLevelFailed();
	}

	public void OnTurnsRefill(GameSettings.DealForFail deal, bool fueMode = false)
	{
		// Counted before the analytics check so tries stay correct without an AnalyticsController.
		// The coin and move totals below are only updated when the check passes.
		_turnsRefillCount++;

		if (_enabled && AnalyticsController.HasInstance)
		{
			AnalyticsController.Instance.TrackUseTurnsRefill(deal.PackageIndex, deal.price);
			_refillCount++;
			_movesAdded += deal.moves;
			_timeAdded += deal.time;
			// Both coin totals take the same price here. Only boosters add to the converted total
			// alone.
			_coinsSpent += deal.price;
			_coinsSpentConverted += deal.price;
		}
	}

	public void OnReturnLizard(int price)
	{
		_returnLizardCount++;

		if (_enabled && AnalyticsController.HasInstance)
		{
			AnalyticsController.Instance.TrackUseReturnLizard(price);
			_coinsSpent += price;
			_coinsSpentConverted += price;
		}
	}

	public void OnUseBooster(BoosterType type)
	{
		if (_enabled && AnalyticsController.HasInstance)
		{
			_boostersUsed++;

			// Sends the count GameController reports plus one, so a count of 2 reports 3.
			AnalyticsController.Instance.TrackUsePowerUp(
				_m3LevelId, 
				type, 
				GameController.Instance.GetBoosterCount(type) + 1,
				LevelLoadController.Instance.SequenceMode == LevelSequenceMod.DailyChallangeMode);

			if (_boostsUsage.ContainsKey(type))
			{
				_boostsUsage[type]++;
			}
			else
			{
				_boostsUsage.Add(type, 1);
			}
			// The converted total grows by the booster's configured price, while the plain coin
			// total does not change.
			_coinsSpentConverted += ResourceManager.GetGameSettings().GetBoosterPrice(type);
		}
	}

	public void CacheMovesCount()
	{
		// Snapshot used for movesLeft, movesLeftTotal and the moves-spent split at level end.
		_cachedMovesCount = _levelLogic.MovesCount;
	}

	public void OnEnergyCollected()
	{
		_energyCounter++;
	}

	public void OnTilesCollected(int count)
	{
		_tilesCollected += count;
		if (ResourceManager.GetGeneralSettings().DebugMode)
			Debug.LogFormat("Achievement Tiles Collected - {0} ( +{1} )", _tilesCollected, count);
	}

	public void OnBombsExploded(int count)
	{
		_bombsExploded += count;
	}

	public void OnFruitmixesUsed(int count)
	{
		_fruitmixesUsed += count;
	}

    public void OnTutorStepSeen(FUEMechanic mechanic, int index)
	{
		_isTutorial = true;
        if (AnalyticsController.HasInstance)
            AnalyticsController.Instance.SendMatch3FUE(mechanic.name, index, false);
	}

	public void OnTutorStepDone(FUEMechanic mechanic, int index)
	{
        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.SendMatch3FUE(mechanic.name, index, true);

            // Tournament sequences are looked up by the same step index, so index must fall inside
            // tournamentSteps when that array is non-empty. A value of 0 or less sends nothing.
            if(!(mechanic.tournamentSteps is null) && mechanic.tournamentSteps.Length > 0)
            {
                int sequence = mechanic.tournamentSteps[index];
                if (sequence > 0)
                    AnalyticsController.Instance.TrackTournamentTutorialSequence(sequence);
            }
        }
    }

    public void OnTutorCompleted(string fueKey)
    {
        _fueKey = fueKey;
    }

    public void OnMoveCountChanged()
    {
        // The stored key sends one event on the next move change after a tutorial completes. It is
        // then cleared, even when no AnalyticsController exists.
        if(!string.IsNullOrEmpty(_fueKey))
        {
            if (AnalyticsController.HasInstance)
                AnalyticsController.Instance.SendMoveAfterMatch3FUE(_fueKey);
            _fueKey = null;
        }
    }

    private void UpdateDepositsCount()
	{
		var iapHistory = StorageController.Instance.IAPHistory;
		_depositsCount = iapHistory.DepositsBeforeLevel;
		_newDepositor = iapHistory.NewDepositBeforeLevel;
		_gross = iapHistory.GrossBeforeLevel;
		_isDepositor = iapHistory.IsDepositor();
		// Reads the before-level figures first, then asks storage to clear them.
		iapHistory.ClearBeforeLevels();
	}

	private void UpdateAdsViewCount()
	{
		var adsController = GameController.Instance.Ads;
		// Reports 1 or 0 and resets the flag, so a single view is reported once.
		_rewardedVideoViews = adsController.AdViewForLivesBeforeLevel ? 1 : 0;
		adsController.AdViewForLivesBeforeLevel = false;
	}

	private void TrackLevelStart()
	{
		if (_enabled && AnalyticsController.HasInstance)
		{
            AnalyticsController.Instance.TrackLevelStart(_m3LevelId, GetLevelStartAnalyticsData(), _levelLogic.ABLevelData);
		}
	}

	private bool IsLevelNearWin()
	{
		var incompletedCoef = CalculateIncompletedCoef();
		return incompletedCoef <= 3f; //near win threshold
	}

	/// <summary>
	/// Sums the remaining-goal coefficients of the collect targets and of every mini logic. A
	/// non-collect level with no yogurt mini logic scores 0, so it counts as near win on failure.
	/// </summary>
	private float CalculateIncompletedCoef()
	{
		var coef = 0f;
		CollectLevelLogic collectLogic = _levelLogic as CollectLevelLogic;
		if (collectLogic != null)
		{
			coef += CalculateIncompletedCoef(collectLogic);
		}

		var miniLogics = _levelLogic.GetMiniLogics();
		foreach (var miniLogic in miniLogics)
		{
			coef += CalculateIncompletedCoef(miniLogic);
		}

		return coef;
	}

	private float CalculateIncompletedCoef(LevelMiniLogic miniLogic)
	{
		if (miniLogic is YogurtMiniLogic)
		{
			// Each remaining honey adds 1, so 2 left adds 2.
			return (miniLogic as YogurtMiniLogic).HoneyCount;
		}
		return 0f;
	}

	private float CalculateIncompletedCoef(CollectLevelLogic collectLogic)
	{
		var totalRemains = 0f;
		for (int i = 0; i < collectLogic.Collecting.Length; i++)
		{
			var target = collectLogic.Collecting[i];
			int needCount = target.need - target.collected;
			if (needCount > 0)
			{
				ChipType chipType = (ChipType)target.id;
				// An unmet ColorBlock target adds the sum over every color block on the field with
				// a level above 0, not needCount times a coefficient. It adds this once for each
				// such target.
				if (chipType == ChipType.ColorBlock)
				{
					totalRemains += GetIncompletedCoefForColorBlocks();
					continue;
				}
				// For example, needing 10 apples with 4 collected gives 6 x 0.3 = 1.8. One
				// remaining jam adds 3, for a total of 4.8, which is above the near-win limit of
				// 3.
				var remains = needCount * GetCoefByChipType(chipType);

				totalRemains += remains;
			}
		}
		return totalRemains;
	}

	private float GetIncompletedCoefForColorBlocks()
	{
		var blocks = FieldAssistant.Instance.GetChips<ColorBlock>();

		if (blocks != null && blocks.Count > 0)
			return blocks.Sum(x => x.GetLevel <= 0 ? 0f : AnalyticsConstants.GetStatsMissingColorBlock(x.GetLevel));
		return 0f;
	}

	private float GetCoefByChipType(ChipType chipType)
	{
		switch (chipType)
		{
			case ChipType.Cherry:
			case ChipType.Apple:
			case ChipType.Bilberry:
			case ChipType.Lemon:
			case ChipType.Grape:
			case ChipType.Raspberry:
			case ChipType.Photo:
				return 0.3f;
			case ChipType.Nut:
				return 1f;
			case ChipType.Ground:
				return 1f;
			case ChipType.Lizard:
				return 1f;
			case ChipType.Jam:
				return 3f;
			case ChipType.Ladybug:
				return 1f;
		}
		// Chip types not listed add nothing.
		return 0f;
	}

	private LevelStartAnalyticsData GetLevelStartAnalyticsData()
	{
		var data = new LevelStartAnalyticsData();
		data.levelVersion = LevelLoadController.Instance.currLevelBalance == null ? 0 : LevelLoadController.Instance.currLevelBalance.level_version;
		// Assigns the collector's own dictionary rather than a copy, so later booster use shows up
		// in it.
		data.boostUsage = _boostsUsage;
		data.challengeId = _challengeId;
		data.sequenceMode = _sequenceMode;
		return data;
	}

	private LevelEndAnalyticsData GetLevelEndAnalyticsData(bool success)
	{
		var data = new LevelEndAnalyticsData();
		data.levelVersion = LevelLoadController.Instance.currLevelBalance == null ? 0 : LevelLoadController.Instance.currLevelBalance.level_version;
		data.levelDate = DateTimeUtils.ParseIntDate(LevelLoadController.Instance.currLevelBalance == null ? 0 : LevelLoadController.Instance.currLevelBalance.levelDate);
		data.isTutorial = _isTutorial;
		data.challengeId = _challengeId;
		if (data.IsChallengeLevel())
		{
			var challenge = GameController.Instance.DailyChallenges.GetDailyChallengeById(data.challengeId);
			// Marked completed only on a successful run of the challenge's last level.
			data.challengeCompleted = success && challenge.IsLastLevel(_m3LevelId);
		}
		if (_collectData != null)
		{
			data.collectProgress = new List<CollectLevelLogic.CollectingProgressData>();
			int i;
			for (i = 0; i < _collectData.Length; i++)
			{
				data.collectProgress.Add(_collectData[i]);
			}
			// The Honey target, if present, is moved to the front and flagged through
			// isYogurtProgress.
			var yogurtProgressData = data.collectProgress.FirstOrDefault(x => x.id == (int)ChipType.Honey);
			if (yogurtProgressData != null)
			{
				data.collectProgress.Remove(yogurtProgressData);
				data.collectProgress.Insert(0, yogurtProgressData);
			}
			data.isYogurtProgress = yogurtProgressData != null;
		}
		data.energyCounter = _energyCounter;
		data.energySpeed = _levelLogic.MaxEnergyForRainbow;
		// movesLeft needs a win with no fails, while movesLeftTotal needs only a win. A win after
		// one fail with 5 moves cached gives 0 and 5.
		data.movesLeft = success && _levelLogic.FailsCount == 0 ? _cachedMovesCount : 0;
		data.movesLeftTotal = success ? _cachedMovesCount : 0;
		data.durationSeconds = (int)(Time.time - _analyticsStartTime);
		data.tries = TotalTries;
		// Near win is judged only on failure.
		data.isNearWin = !success && IsLevelNearWin();
		data.boostersUsed = _boostersUsed;
		data.boostUsage = _boostsUsage;
		data.boostBought = new Dictionary<BoosterType, int>();
		foreach (var boughtBooster in GameController.Instance.GameResources.GetBoughtBoosters())
		{
			data.boostBought.Add(boughtBooster.Key, boughtBooster.Value);
		}
		// Bought boosters are copied and then cleared, so this method must run only once per level
		// end. TrackLevelCompleted reuses one result for both of its events.
		GameController.Instance.GameResources.ClearBoughtBoosters();
		data.refillCount = _refillCount;
		data.coinsSpent = _coinsSpent;
		data.coinsSpentConverted = _coinsSpentConverted;
		data.coinsEarned = _coinsEarned;
		data.keysEarned = _keysEarned;
		data.depositsCount = _depositsCount;
		data.newDepositor = _newDepositor;
		data.gross = _gross;
		data.isDepositor = _isDepositor;
		data.tilesCollected = _tilesCollected;
		data.bombsExploded = _bombsExploded;
		data.fruitmixesUsed = _fruitmixesUsed;
		data.rewardedVideoViews = _rewardedVideoViews;
		data.losingStreak = _losingStreak;
		data.mechString = _mechString;
		data.sequenceMode = _sequenceMode;
		data.isSuccess = success;

        data.balance = new BalanceParams();
        data.balance.FillParams(StorageController.Instance.SavesData);

        data.dailyGroupId = GetTournamentIdByType(M3Tournaments.M3TournamentType.Day);
        data.weeklyGroupId = GetTournamentIdByType(M3Tournaments.M3TournamentType.Week);
        data.monthlyGroupId = GetTournamentIdByType(M3Tournaments.M3TournamentType.Month);

        foreach (var fruitData in LevelLoadController.Instance.currFieldData.fruits)
        {
            // Probabilities of entries that share a fruit number add up, so two entries for number
            // 2 with 10 and 15 give ratios[2] = 25.
            if (!data.ratios.ContainsKey(fruitData.num))
                data.ratios.Add(fruitData.num, 0);
            data.ratios[fruitData.num] += fruitData.probability;
        }

		data.isTimerSession = _levelLogic.IsTimerSession;
		if (data.isTimerSession)
		{
			data.timeTotal = LevelLoadController.Instance.currLevelBalance == null ? 0 : LevelLoadController.Instance.currLevelBalance.time;
			// Time left is clamped at 0 and truncated to whole seconds.
			int timeLeft = (int)Mathf.Max(_levelLogic.TimeLeft, 0f);
			// Without added time, timeSpent is total minus left, for example 60 - 15 = 45. With
			// added time, the base time counts as fully used and addTimeSpent is added minus left,
			// for example 15 - 5 = 10.
			if (_timeAdded == 0f)
			{
				data.timeSpent = data.timeTotal - timeLeft;
			}
			else 
			{
				data.timeSpent = data.timeTotal;
				data.addTimeSpent = (int)_timeAdded - timeLeft;
			}
		}
		else 
		{
			data.movesTotal = LevelLoadController.Instance.currLevelBalance == null ? 0 : LevelLoadController.Instance.currLevelBalance.steps;
			// Moves use the same split with the cached count. 20 base moves with 5 left gives 15;
			// with 5 added and 2 left, movesSpent is 20 and addMovesSpent is 3.
			if (_movesAdded == 0) 
			{
				data.movesSpent = data.movesTotal - _cachedMovesCount;
			}
			else 
			{
				data.movesSpent = data.movesTotal;
				data.addMovesSpent = _movesAdded - _cachedMovesCount;
			}
		}
			return data;
	}

    private string GetTournamentIdByType(M3Tournaments.M3TournamentType type)
    {
        var tournament = GameController.Instance.M3Tournaments.GetTournamentByType(type);
        // Missing or expired tournaments report null.
        if (tournament != null && !tournament.IsExpired)
            return tournament.Id;
        return null;
    }

    private void TrackLevelCompleted()
	{
		if (_enabled && AnalyticsController.HasInstance)
		{
            var levelEndAnalytics = GetLevelEndAnalyticsData(true);
			AnalyticsController.Instance.TrackLevelCompleted(_m3LevelId, levelEndAnalytics, _levelLogic.ABLevelData);

            // The score event goes out only when the level earned points and score data exists.
            // scoreReceived is written into that data object before sending.
            if(_levelLogic.TournamentPoints > 0)
            {
                var tournaments = GameController.Instance.M3Tournaments;
                var scoreData = tournaments.GetTournamnetScoreData();
                if (!(scoreData is null))
                {
                    scoreData.scoreReceived = _levelLogic.TournamentPoints;
                    AnalyticsController.Instance.TrackTournamentScore(_m3LevelId, levelEndAnalytics, _levelLogic.ABLevelData, scoreData);
                }
            }
        }
	}

	private void TrackLevelFailed()
	{
		if (_enabled && AnalyticsController.HasInstance)
		{
            var levelEndAnalytics = GetLevelEndAnalyticsData(false);
            AnalyticsController.Instance.TrackLevelFailed(_m3LevelId, levelEndAnalytics, _levelLogic.ABLevelData);
        }
	}
}
