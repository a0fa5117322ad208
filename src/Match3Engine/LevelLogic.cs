/*
 * Runs one match-3 level as a Unity component. Initialize reads the level balance (moves, time,
 * rainbow energy capacity, completion reward), adds a finish handler and one mini logic per field
 * mechanic, then starts either the move-limit MainRoutine or the time-limit TimerRoutine. Those
 * routines wait for the first move, watch the limit run out, lock input and report a failure
 * through the finish handler unless the level is complete. Energy from bomb explosions fills a
 * bar, and a full bar makes a rainbow chip fly onto the field. Goods, preselected boosters and
 * cheat helpers place powerups or add moves and time, while TryFinishLevel starts
 * FinishLevelRoutine, which turns leftover moves into coins and tournament points, detonates
 * remaining powerups and hands a LevelFinishData to the finish handler. Field changes are wrapped
 * in SessionAssistant.Matching(1) and Matching(-1), and _spendingEnergy keeps energy spending to
 * one routine at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extensions;
using Assets.Scripts.UI;
using Match3Engine.FUE;
using UnityEngine;
using UnityEngine.Events;
using Core.InputModule.GameHandlers;

namespace Match3Engine
{
	public class LevelLogic : MonoBehaviour
	{
		public ABLevelData ABLevelData;

		/// <summary>
		/// Raised by CollectEnergy with the raw energy amount, only before completion, for
		/// non-rainbow chips and while the bar capacity is above zero.
		/// </summary>
		public event UnityAction<int>    OnCollectEnergy;
		/// <summary>
		/// Fired once by ProcessFirstMove and then cleared, so the booster-charging handlers added
		/// by CheckBoosterForAddingToField run for the first move only.
		/// </summary>
		public event UnityAction         OnFirstMoveMaked;
		/// <summary>
		/// Raised by ApplyGoods with the number of moves just added; OnTimeAdd does the same with
		/// seconds.
		/// </summary>
		public event UnityAction<int>    OnMovesAdd;
		public event UnityAction<float>  OnTimeAdd;
		/// <summary>
		/// Collect returns false when no handler is attached, otherwise whatever the handler
		/// returns.
		/// </summary>
		public   Func<CollectItemData, bool> OnCollectItem;
		/// <summary>
		/// When set, GenerateRainbowSlot uses it instead of the lock-list and swap checks: the
		/// rainbow goes only onto a replaceable slot that has a neighbour matching this predicate.
		/// </summary>
		public   Predicate<Slot>             SpentEnergyExternalPredicate;

		public int CurrLevelId { get; private set; }

		/// <summary>
		/// Reset to 1 by Initialize and raised to 1.5 by CollapseAllPowerups; other code reads it
		/// through EndTPointsMultiplier.
		/// </summary>
		protected float _tPointsMultiplier = 1f;

		/// <summary>
		/// Defaults used when the level has no balance entry; Initialize overwrites both. A
		/// capacity of 0 hides the energy bar and stops energy from being collected.
		/// </summary>
		protected int _maxEnergyForRainbow  = 10;
		protected int _rewardForLevelComplete = 50;

		/// <summary>
		/// Tournament points per leftover move at the end of a move-limit level: 7 moves left gives
		/// 70 points.
		/// </summary>
		protected int _endTPointsCoef = 10;

		/// <summary>
		/// Current fill of the energy bar, from 0 up to _maxEnergyForRainbow; it drops back to 0
		/// when the bar fills and a rainbow is spent.
		/// </summary>
		protected int _energy;
		protected int _tournamentPoints;
		
		protected float _timeLeft;
		protected int   _movesCount;
		/// <summary>
		/// Incremented each time MainRoutine or TimerRoutine ends the level as failed.
		/// </summary>
		protected int   _failsCount;

		/// <summary>
		/// Read through the virtual IsComplete; this class only reads it.
		/// </summary>
		protected bool _complete;
		/// <summary>
		/// Set by TryFinishLevel so a second call cannot start another finish run.
		/// </summary>
		protected bool _finished;
		/// <summary>
		/// True when the level has a time limit and no move limit; chosen once in Initialize.
		/// </summary>
		protected bool _timerSession;
		/// <summary>
		/// Held true while SpentEnergyRoutine runs, so a second spending waits and
		/// CollectEnergyFromBombs does not add energy during a spend.
		/// </summary>
		protected bool _spendingEnergy;

		/// <summary>
		/// Both counters go up together in AddCollectSlotValue; FinishLevelRoutine sets the coins
		/// to the reward and the bombs to 0 when the handler grants a completion reward.
		/// </summary>
		protected int _collectedCoinsCount;
		protected int _collectedBombsCount;

		/// <summary>
		/// Handles of the limit coroutines, kept so SoftRestart and FinishLevelRoutine can stop the
		/// running one.
		/// </summary>
		protected Coroutine _mainRoutineRef;
		protected Coroutine _timerRoutineRef;

		/// <summary>
		/// At most one mini logic per concrete type, keyed by that type; Dictionary.Add throws on a
		/// duplicate key, and InitMiniLogics adds each type at most once.
		/// </summary>
		protected Dictionary<Type, LevelMiniLogic> _miniLogics;

		protected LevelFinishHandler _finishHandler;

		/// <summary>
		/// Baseline the limit routines compare _movesCount with to detect the first move;
		/// int.MaxValue in timer sessions, where moves are not limited.
		/// </summary>
		protected int _startMovesCount;

		/// <summary>
		/// Chip ids whose slots the placement conditions and GenerateRainbowSlot skip.
		/// </summary>
		protected List<int> _lockReplaceIds = new List<int>();
		
		public int TournamentPoints
		{
			get { return _tournamentPoints; }
			set { _tournamentPoints = value; }
		}

		public float EndTPointsMultiplier
		{
			get { return _tPointsMultiplier; }
			set { _tPointsMultiplier = value; }
		}
		
		/// <summary>
		/// Each assignment also updates the HUD, which is why TimerRoutine and
		/// ConvertLeftTimeToPowerups go through the property and not the field.
		/// </summary>
		public virtual float TimeLeft
		{
			get { return _timeLeft; }
			set
			{
				_timeLeft = value;
				HUDController.Instance.SetTimeLeft(_timeLeft);
			}
		}

		/// <summary>
		/// A decrease runs MovesCountChanged before the new value is stored, so it still sees the
		/// old count: going from 7 to 6, its MovesCount &lt;= 6 check reads 7. Increases, such as
		/// moves bought through ApplyGoods, skip the per-move field effects.
		/// </summary>
		public virtual int MovesCount
		{
			get { return _movesCount; }
			set
			{
				if (_movesCount > value) {
					MovesCountChanged();
				}
				_movesCount = value;
				HUDController.Instance.SetMovesCount(_movesCount);
				// The collector is created at the end of Initialize, after this setter has already
				// run once, so it can still be null here.
				if (AnalyticsCollector != null) {
					AnalyticsCollector.OnMoveCountChanged();
				}
			}
		}

		public int FailsCount
		{
			get { return _failsCount; }
		}

		public virtual bool IsComplete
		{
			get { return _complete; }
		}

		public virtual bool IsFinished
		{
			get { return _finished; }
		}

		public bool IsFirstMoveMaked { get; private set; }

		public bool IsTimerSession
		{
			get { return _timerSession; }
		}
		
		public int MaxEnergyForRainbow
		{
			get { return _maxEnergyForRainbow; }
		}

		public Match3LevelAnalyticsCollector AnalyticsCollector { get; private set; }

		public virtual void Initialize(int levelNum, Match3Level.FieldData fd) {
			CurrLevelId                = levelNum;
			// With no balance entry the level gets 0 moves, 0 seconds, capacity 10 and a reward of
			// 50.
			_movesCount                = LevelLoadController.Instance.currLevelBalance == null ? 0 : LevelLoadController.Instance.currLevelBalance.steps;
			_timeLeft                  = LevelLoadController.Instance.currLevelBalance == null ? 0 : LevelLoadController.Instance.currLevelBalance.time;
			_maxEnergyForRainbow       = LevelLoadController.Instance.currLevelBalance == null ? 10 : LevelLoadController.Instance.currLevelBalance.capacity;
			_rewardForLevelComplete    = LevelLoadController.Instance.currLevelBalance == null ? 50 : LevelLoadController.Instance.currLevelBalance.coins;
			// Time-limit mode needs time and no moves: steps 0 with time 90 gives a timer session,
			// while steps 20 with time 90 stays a move-limit level.
			_timerSession              = _timeLeft > 0f && _movesCount <= 0;
			_miniLogics                = new Dictionary<Type, LevelMiniLogic>();

			LevelSequenceMod sequenceMod = LevelLoadController.Instance.SequenceMode;
			
            #region DailyChallanges
            // Daily challenge levels get the sequence finish handler and all other modes the plain
            // one; the handler must be linked back to this logic before any routine reports
            // through it.
            if (sequenceMod == LevelSequenceMod.DailyChallangeMode)
            {
                _finishHandler = gameObject.AddComponent<SequenceLevelFinishHandler>();
            }
            #endregion
			else
			{
				_finishHandler = gameObject.AddComponent<LevelFinishHandler>();
			}
            _finishHandler.Logic = this;

			InitMiniLogics(fd);

			// Runs after _timerSession was fixed, so a level with neither limit falls back to a
			// 50-move level.
			if (_movesCount <= 0 && _timeLeft <= 0f) {
				_movesCount = 50;
				Debug.Log("<color=red>Incorrect level limits! set to default moves 50</color>");
			}

			// In timer sessions the moves are set to int.MaxValue so they never run out, and the
			// first move is still detected when a move lowers that value.
			if (_timerSession) {
				TimeLeft              = _timeLeft;
				MovesCount = _startMovesCount = int.MaxValue;
				_timerRoutineRef      = StartCoroutine(TimerRoutine());
			} else {
				MovesCount = _startMovesCount = _movesCount;
				_mainRoutineRef = StartCoroutine(MainRoutine());
			}
			
			// Created after the routines start; the routines do not reach it before their first
			// yield, so it is in place when ProcessFirstMove uses it.
			AnalyticsCollector = new Match3LevelAnalyticsCollector(this);
			HUDController.Instance.SetTimeLimitMode(_timerSession);
			_tPointsMultiplier = 1f;			
		}

		/// <summary>
		/// Undoes Initialize: stops every coroutine on this component, destroys the finish handler
		/// and mini logic components it added, and clears the static blocked-slot set on
		/// BombRocket.
		/// </summary>
		public virtual void DeInitialize() {
			StopAllCoroutines();
			Destroy(_finishHandler);
			foreach (var miniLogic in _miniLogics.Values) {
				Destroy(miniLogic);
			}

			BombRocket.fueBlockedSlots = null;
			_miniLogics.Clear();
		}

		/// <summary>
		/// Returns the live dictionary values, so the sequence changes if mini logics are added or
		/// DeInitialize clears them.
		/// </summary>
		public IEnumerable<LevelMiniLogic> GetMiniLogics()
		{
			return _miniLogics.Values;
		}

		/// <summary>
		/// The chip id is read only after CanReplaceChip passes, because &amp;&amp; stops at the
		/// first false operand.
		/// </summary>
		public bool ReplaceSlotCondition(Slot s)
		{
			return FieldAssistant.Instance.CanReplaceChip(s, true, false) && !_lockReplaceIds.Contains(s.GetChip().id);
		}

		/// <summary>
		/// Same as ReplaceSlotCondition, and also rejects slots next to a rainbow chip.
		/// </summary>
		public bool RandomSlotForBombCondition(Slot s)
		{
			return FieldAssistant.Instance.CanReplaceChip(s, true, false) && !_lockReplaceIds.Contains(s.GetChip().id) && !FieldAssistant.Instance.IsAnyNearSlot(s, (x) => x.GetChip<Rainbow>());
		}
		
		/// <summary>
		/// Same as ReplaceSlotCondition, and also requires that a rainbow on this slot could be
		/// swapped.
		/// </summary>
		public bool RandomSlotForRainbowCondition(Slot s)
		{
			return FieldAssistant.Instance.CanReplaceChip(s, true, false) && !_lockReplaceIds.Contains(s.GetChip().id) && FieldAssistant.Instance.IsRainbowCanSwap(s);
		}

		
		/// <summary>
		/// Does nothing without a GameController. Each booster the player selected and owns raises
		/// one placement flag, the selection is then cleared, and AddBoostersOnFieldCoroutine
		/// places the flagged powerups once the field is ready.
		/// </summary>
		public void AddBoostersOnField()
		{
			if (GameController.HasInstance)
			{
				// A level with rainbow capacity 0 plays without the energy bar.
				HUDController.Instance.hiddenEnergyBar = _maxEnergyForRainbow == 0;
			
				if (HUDController.Instance.hiddenEnergyBar)
				{
					HUDController.Instance.HideEnergyBar();
				}

				if (CheckBoosterForAddingToField(BoosterType.DoubleIcecream))
				{
					BombSelected = true;
				}
				if (CheckBoosterForAddingToField(BoosterType.MixAndDouble))
				{
					LightningSelected = true;
				}
				if (CheckBoosterForAddingToField(BoosterType.TripleAndDouble))
				{
					DynamiteandLightningSelected = true;
				}
				if (CheckBoosterForAddingToField(BoosterType.Deprecated))
				{
					MegaBombSelected = true;
				}
				if(CheckBoosterForAddingToField(BoosterType.IcecreamBox))
				{
					DepthBombSelected = true;
				}

	
				if (GameController.HasInstance)
				{
					GameController.Instance.ClearSelectedBoosters();
				}


				StartCoroutine(AddBoostersOnFieldCoroutine());
			}
		}

		/// <summary>
		/// Checks the booster for adding to field.
		/// </summary>
		/// <returns><c>true</c>, if selected and in stock, <c>false</c> otherwise.</returns>
		/// <param name="boosterType">Booster type.</param>
		private bool CheckBoosterForAddingToField(BoosterType boosterType)
		{
			if (GameController.Instance.GetBoosterCount(boosterType) > 0 && GameController.Instance.IsBoosterSelected(boosterType))
			{
				// The booster is deselected now, but its stock is spent only inside the
				// OnFirstMoveMaked handler, so leaving before the first move does not use it up;
				// the lambda captures boosterType for that later call.
				GameController.Instance.DeselectBooster(boosterType);
				OnFirstMoveMaked += () =>{
					Achievements.Instance.TrackUseBooster(boosterType);
					if (GameController.Instance.UseBooster(boosterType))
					{
						AnalyticsCollector.OnUseBooster(boosterType);
					}
				};
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Waits 0.5 s, then until the field is shown, no tutorial runs and the session can finish,
		/// before it changes the field. Every placement draws from remainSlots and removes the slot
		/// it used, so two boosters never land on the same slot. Each flag is cleared whether its
		/// placement worked or not.
		/// </summary>
		public IEnumerator AddBoostersOnFieldCoroutine()
		{
			yield return new WaitForSeconds(0.5f);
			
			while (FieldCamera.Instance.IsFieldHided) {
				yield return 0;
			}
			
			while (FUEController.fueInProgress != null) {
				yield return 0;
			}
			
			while (!SessionAssistant.Instance.CanIFinish()) {
				yield return 0;
			}
			
			// Matching(1) here and Matching(-1) at the end bracket the field changes, including
			// the path where no booster was selected.
			SessionAssistant.Instance.Matching(1);
			
			if (BombSelected || LightningSelected || DynamiteandLightningSelected || MegaBombSelected || DepthBombSelected)
			{
				var remainSlots = FieldAssistant.Instance.GetSlotlist(FieldAssistant.Instance.allSlots, ReplaceSlotCondition);
				
				if (0 < remainSlots.Count)
				{
					if (BombSelected)
					{
						var useableSlots = FieldAssistant.Instance.GetSlotlist(remainSlots, s => !FieldAssistant.Instance.IsAnyNearSlot(s, (x) => x.GetChip<Rainbow>()));

						if (0 < useableSlots.Count)
						{
							var index = UnityEngine.Random.Range(0, useableSlots.Count);
							FieldAssistant.Instance.AddPowerup(useableSlots[index].x, useableSlots[index].y, 1);
							remainSlots.Remove(useableSlots[index]);
						}
						else
						{
							Debug.LogError("Add Bomb booster to field: Failed!");
						}
						
						BombSelected = false;
					}

					if (LightningSelected)
					{
						var useableSlots = FieldAssistant.Instance.GetSlotlist(
							remainSlots, 
							s => !FieldAssistant.Instance.IsAnyNearSlot(s, (x) => x.GetChip<Rainbow>()));

						if (0 < useableSlots.Count)
						{
							var index = UnityEngine.Random.Range(0, useableSlots.Count);
							FieldAssistant.Instance.AddPowerup(useableSlots[index].x, useableSlots[index].y, 1);
							remainSlots.Remove(useableSlots[index]);
						}
						else
						{
							Debug.LogError("Add Lightning(Bomb) booster to field: Failed!");
						}

						// The lightning booster places a powerup and also turns one further slot
						// that can take a rainbow into a rainbow chip.
						var useableRainbowSlots = FieldAssistant.Instance.GetSlotlist(remainSlots, s => FieldAssistant.Instance.IsRainbowCanSwap(s));

						if (0 < useableRainbowSlots.Count)
						{
							var index = UnityEngine.Random.Range(0, useableRainbowSlots.Count);
							useableRainbowSlots[index].GetChip().HideChip();
							FieldAssistant.Instance.GetNewChip<Rainbow>("Rainbow", useableRainbowSlots[index], true);
							remainSlots.Remove(useableRainbowSlots[index]);
						}
						else
						{
							Debug.LogError("Add Lightning(Rainbow) booster to field: Failed!");
						}				
	
						LightningSelected = false;
					}

					if (DynamiteandLightningSelected)
					{
						var useableSlots = FieldAssistant.Instance.GetSlotlist(remainSlots, s => !FieldAssistant.Instance.IsAnyNearSlot(s, (x) => x.GetChip<Rainbow>()));

						// Needs two distinct slots; the first pick is removed from useableSlots
						// before the second draw, so the two powerups cannot share a slot.
						if (2 <= useableSlots.Count)
						{
							var index = UnityEngine.Random.Range(0, useableSlots.Count);
							FieldAssistant.Instance.AddPowerup(useableSlots[index].x, useableSlots[index].y, 2);
							remainSlots.Remove(useableSlots[index]);
							useableSlots.RemoveAt(index);

							index = UnityEngine.Random.Range(0, useableSlots.Count);
							FieldAssistant.Instance.AddPowerup(useableSlots[index].x, useableSlots[index].y, 1);
							remainSlots.Remove(useableSlots[index]);
						}
						else
						{
							Debug.LogError("Add DynamiteandLightning booster to field: Failed!");
						}

						DynamiteandLightningSelected = false;
					}

					if (MegaBombSelected)
					{
						var useableSlots = FieldAssistant.Instance.GetSlotlist(remainSlots, s => !FieldAssistant.Instance.IsAnyNearSlot(s, (x) => x.GetChip<Rainbow>()));

						if (0 < useableSlots.Count)
						{
							var index = UnityEngine.Random.Range(0, useableSlots.Count);
							FieldAssistant.Instance.AddPowerup(useableSlots[index].x, useableSlots[index].y, 3);
							remainSlots.Remove(useableSlots[index]);
						}
						else
						{
							Debug.LogError("Add MegaBomb booster to field: Failed!");
						}
						
						MegaBombSelected = false;
					}
					
					if (DepthBombSelected)
					{
						var useableSlots = FieldAssistant.Instance.GetSlotlist(remainSlots, s => !FieldAssistant.Instance.IsAnyNearSlot(s, (x) => x.GetChip<Rainbow>()));

						if (0 < useableSlots.Count)
						{
							var index = UnityEngine.Random.Range(0, useableSlots.Count);
							FieldAssistant.Instance.AddPowerup(useableSlots[index].x, useableSlots[index].y, 5);
							remainSlots.Remove(useableSlots[index]);
						}
						else
						{
							Debug.LogError("Add DepthBomb booster to field: Failed!");
						}
						
						DepthBombSelected = false;
					}										
				}
				else
				{
					Debug.LogError("Add Boosters on field: Failed!");
				}
			}

			SessionAssistant.Instance.Matching(-1);
			
			yield break;
		}
		
		/// <summary>
		/// Set by AddBoostersOnField and reset by AddBoostersOnFieldCoroutine after each placement
		/// attempt.
		/// </summary>
		private bool BombSelected 	 		  = false;
		private bool LightningSelected 		  = false;
		private bool DynamiteandLightningSelected = false;
		private bool MegaBombSelected 		  = false;
		private bool DepthBombSelected 		  = false;

		/// <summary>
		/// With null field data the failure is logged and no mini logic is added, so every
		/// HasMiniLogic check answers false for this level.
		/// </summary>
		private void InitMiniLogics(Match3Level.FieldData fd)
		{
			if (fd == null)
			{
				AppUtils.LogToUnityServer("FieldData is null");
				return;
			}

			if (fd.colorBottles != null)
				AddMiniLogic<ColorBottleMiniLogic>(fd);
			if (HasCoral(fd))
				AddMiniLogic<YogurtMiniLogic>(fd);
			if (fd.jam != null)
				AddMiniLogic<JuiceMiniLogic>(fd);
			if (fd.nuts != null)
				AddMiniLogic<NutsMiniLogic>(fd);
			if (fd.starGoal1 != null)
				AddMiniLogic<BerryWithStarMiniLogic>(fd);
			if (fd.lizardSettings != null)
				AddMiniLogic<LizardMiniLogic>(fd);
			if (HasTransporter(fd))
				AddMiniLogic<TransporterMiniLogic>(fd);
		}

		/// <summary>
		/// The component goes onto this GameObject and is initialized before it is registered, so
		/// DeInitialize can destroy it later.
		/// </summary>
		private void AddMiniLogic<T>(Match3Level.FieldData fd) where T : LevelMiniLogic
		{
			var miniLogic = gameObject.AddComponent<T>();
			miniLogic.Initialize(fd);
			_miniLogics.Add(typeof(T), miniLogic);
		}

		/// <summary>
		/// Returns true at the first cell with yogurt above 0; a field without lines or cells
		/// returns false.
		/// </summary>
		private bool HasCoral(Match3Level.FieldData fd)
		{
			foreach (var line in fd.lines)
			foreach (var cell in line.cells)
			{
				if (cell.yogurt > 0)
				{
					return true;
				}
			}

			return false;
		}

		private bool HasTransporter(Match3Level.FieldData fd)
		{
			foreach (var line in fd.lines)
			foreach (var cell in line.cells)
				if (cell.streamCel)
					return true;
			return false;
		}

		/// <summary>
		/// An empty set of mini logics counts as complete.
		/// </summary>
		protected virtual bool IsAllMiniLogicsComplete()
		{
			foreach (var miniLogic in _miniLogics.Values)
				if (!miniLogic.IsComplete)
					return false;
			return true;
		}

		/// <summary>
		/// Stops whichever limit routine is running and starts the one for the session type again.
		/// The new routine waits for the first move only while IsFirstMoveMaked is still false.
		/// Exceptions are logged and swallowed.
		/// </summary>
		public virtual void SoftRestart()
		{
			try
			{
				if (_mainRoutineRef != null)
					StopCoroutine(_mainRoutineRef);
				if (_timerRoutineRef != null)
					StopCoroutine(_timerRoutineRef);

				if (_timerSession)
				{
					_timerRoutineRef = StartCoroutine(TimerRoutine());
				}
				else
				{
					_mainRoutineRef = StartCoroutine(MainRoutine());
				}
			}
			catch (Exception exc)
			{
				AppUtils.LogToUnityServerWithLevel("[LevelLogic.SoftRestart] Error!");

				if (ResourceManager.GetGeneralSettings().DebugMode)
				{	
					Debug.Log(exc);
				}
			}
		}

		/// <summary>
		/// Runs its body at most once per level, because IsFirstMoveMaked is set before anything
		/// that can throw. When the handler says the level counts as started, the start is reported
		/// and saved. The event is invoked and then cleared, so booster charges happen once.
		/// </summary>
		public void ProcessFirstMove()
		{
			try
			{
				if(IsFirstMoveMaked)
					return;
				IsFirstMoveMaked = true;
				AnalyticsCollector.OnLevelStart();
				if (_finishHandler.CheckLevelWasStarted)
				{
					GameController.Instance.Match3LevelStarted(true);
					Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
				}

			    OnFirstMoveMaked?.Invoke();
				OnFirstMoveMaked = null;
			}
			catch (Exception exc)
			{
				AppUtils.LogToUnityServerWithLevel(
					$"[LevelLogic.ProcessFirstMove] Error!  Nulls: _finishHandler:{_finishHandler == null} Achievements:{Achievements.Instance == null} AnalyticsController:{AnalyticsController.Instance == null} DailyChallenges:{GameController.Instance.DailyChallenges==null}");

				if (ResourceManager.GetGeneralSettings().DebugMode)
				{	
					Debug.Log(exc);
				}
			}
		}

		public virtual bool Collect(CollectItemData data)
		{
			return OnCollectItem != null && OnCollectItem.Invoke(data);
		}
		
		/// <summary>
		/// After completion, energy is paid out as coins: a count from Constants.CoinsForBomb by
		/// chip id, otherwise 4 for a rainbow or radius + 1 for a bomb, so a radius-2 bomb gives 3
		/// coins. Before completion rainbows give nothing. A bomb sends radius + 1 energy bubbles,
		/// and its energy is scaled by BOMBS_CHAIN_ENERGY_BOOST once a chain is active.
		/// </summary>
		public virtual void CollectEnergy(int energy, Chip chip = null)
		{
			if (IsComplete)
			{
				int count;
				if (!Constants.CoinsForBomb.TryGetValue(chip.id, out count))
				{
					count = chip is Rainbow ? 4 : (chip as Bomb).Radius + 1;	
				}
				
				CollectCoinsFromBombs(chip.transform, count);

				return;
			}

			if (chip is Rainbow)
				return;

			if (OnCollectEnergy != null && _maxEnergyForRainbow > 0)
			{
				OnCollectEnergy.Invoke(energy);
			}

			if (chip is Bomb)
			{
				CheckForExplosionChain((chip as Bomb));

				if (_maxEnergyForRainbow > 0)
				{
					StartCoroutine(CollectEnergyFromBombs(chip.transform, (chip as Bomb).Radius + 1, !_hasExplosionChain ? energy : Mathf.RoundToInt(energy*Constants.BOMBS_CHAIN_ENERGY_BOOST)));
				}
			}
		}

		/// <summary>
		/// Chain state shared by CheckForExplosionChain and ExplosionChainRoutine; a chain means
		/// several bomb explosions during the same MovesCount value.
		/// </summary>
		private int     _lastChainMovesCount;
		private Vector3 _lastExplosionPos;
		private int     _chainLength;
		private bool    _hasExplosionChain;
		
		/// <summary>
		/// The first bomb at a new MovesCount starts a fresh chain of length 1. Each further bomb
		/// at the same count adds its position to a running sum and lengthens the chain, and the
		/// second one starts the routine that waits for the chain to end. Three bombs at x = 0, 2
		/// and 4 give a sum of 6, averaged later to 2.
		/// </summary>
		private void CheckForExplosionChain(Bomb bomb)
		{
			if (MovesCount != _lastChainMovesCount)
			{
				_lastChainMovesCount = MovesCount;
				_chainLength         = 1;
				_lastExplosionPos    = bomb.transform.position;
				_hasExplosionChain   = false;
			}
			else
			{
				_lastExplosionPos += bomb.transform.position;
			 	
				_chainLength++;
				if (_chainLength == 2)
				{
					_hasExplosionChain = true;
					StartCoroutine(ExplosionChainRoutine(MovesCount));
				}
			}
		}

		/// <summary>
		/// Polls every 0.055 s. Growth during the same move resets the idle counter; the fourth
		/// poll in a row without growth ends the wait, about 0.22 s after the last explosion. The
		/// popup then appears at the average position, with the length clamped to BOMBS_MAX_CHAIN.
		/// </summary>
		private IEnumerator ExplosionChainRoutine(int movesCount)
		{
			int chainPrevLength = _chainLength;
			Vector3 explosionPos = _lastExplosionPos;
			int checks = 0;

			while(true)
			{
				yield return new WaitForSeconds(0.055f);
				
				if (chainPrevLength < _chainLength && MovesCount == movesCount)
				{
					explosionPos     = _lastExplosionPos;
					chainPrevLength  = _chainLength;
					checks = 0;
				}
				else
				{
					if (++checks > 3)
					{
						break;
					}
				}
			}
			
			// The chain flag is cleared only if no new move began meanwhile, since a new move
			// already reset it in CheckForExplosionChain.
			if (MovesCount == movesCount)
			{
				_hasExplosionChain = false;
			}
			

			OnExplosionChainEnd(explosionPos / chainPrevLength, Mathf.Clamp(chainPrevLength, 0,Constants.BOMBS_MAX_CHAIN));
		}

		public void OnExplosionChainEnd(Vector3 pos, int length)
		{
			HUDController.Instance.ShowExplosionChainPopup(pos, length);
		}
		
		/// <summary>
		/// Starts when the bar fills, with _energy already reset to 0. It waits for any other
		/// spend, skips if the level finished and the handler says not to spend, and holds while
		/// the limit is at zero (for example until moves are bought). It then waits for an idle
		/// session or the finish, at least 0.2 s in all, picks a slot and flies a rainbow from the
		/// bar onto it.
		/// </summary>
		protected virtual IEnumerator SpentEnergyRoutine()
		{
			while (_spendingEnergy)
				yield return 0;

			_spendingEnergy = true;

			if (IsFinished && _finishHandler.NonSpentEnergyOnFinish)
			{
				_spendingEnergy = false;
				yield break;
			}

			if (_timerSession)
				yield return new WaitWhile(() => _timeLeft <= 0f);
			else
				yield return new WaitWhile(() => _movesCount <= 0);

			var energyBar = HUDController.Instance.GetEnergyBar();

			energyBar.PlayFilledAnim();

			float startWaitTime = Time.time;

			yield return new WaitUntil(() => SessionAssistant.Instance.CanIWait() || IsFinished);

			var diff = Time.time - startWaitTime;
			// If the session was idle after 0.05 s, this waits 0.15 s more so the fill animation
			// plays at least 0.2 s.
			if (diff < 0.2f)
			{
				yield return new WaitForSeconds(0.2f - diff);
			}

			energyBar.StopFilledAnim();

			if (!IsFinished)
			{
				if (_timerSession)
					yield return new WaitWhile(() => _timeLeft <= 0f);
				else
					yield return new WaitWhile(() => _movesCount <= 0);
			}

			//hide Rainbow in the bar
			HUDController.Instance.GetEnergyBar().HideRainbow();

			Vector3 chipBornPos = HUDController.Instance.GetEnergyBar().GetChipBornPos();
			chipBornPos.z = 0;

			Slot randomSlot = null;

			// During a tutorial the rainbow goes to the slot the charge or use-energy tutorial
			// action names, and falls back to a random slot when there is none.
			if (FUEController.fueInProgress != null)
			{
				//Get FUE slot
				if (FUEController.fueInProgress.action is FUEChargeEnergyAction)
				{
					var action = (FUEController.fueInProgress.action as FUEChargeEnergyAction);

					randomSlot = FieldAssistant.Instance.GetSlot((int)action.centerSlot.x, (int)action.centerSlot.y);
				}
				else if (FUEController.fueInProgress.action is FUEUseEnergyAction)
				{
					var action = FUEController.fueInProgress.action.GetActionData() as FUESlotStepData;

					randomSlot = FieldAssistant.Instance.GetSlot((int)action.centerSlot.x, (int)action.centerSlot.y);
				}

				if (randomSlot == null)
				{
					GenerateRainbowSlot(out randomSlot);
				}
			}
			else
			{
				GenerateRainbowSlot(out randomSlot);
			}

			// Without a slot, or with the field hidden, the bar is refreshed and the energy is
			// lost, since the caller already reset it.
			if (randomSlot == null || !FieldCamera.Instance.IsFieldShown)
			{
				energyBar.PlayRefreshAnim();
				_spendingEnergy = false;
				yield break;
			}

			SessionAssistant.Instance.Matching(1);
			if (randomSlot.GetChip()) {
				randomSlot.GetChip().HideChip();
			}
			
			Rainbow rainbow = FieldAssistant.Instance.GetNewChip<Rainbow>("Rainbow", randomSlot, true);
			// The chip is created in the slot, then moved to the bar's rainbow position so it can
			// fly from there to the slot.
			Vector3 rainbowRootPos = HUDController.Instance.GetEnergyBar().rainbow.transform.position;
			rainbow.transform.position = new Vector2(rainbowRootPos.x, rainbowRootPos.y);

			if (randomSlot == null || !FieldCamera.Instance.IsFieldShown)
			{
				rainbow.HideChip();
			}
			
			float animDuration = AnimationAssistant.Instance.NewRainbowFlyTo(rainbow.transform, randomSlot.transform.position, (Vector3.left*2).Rotate2DVec(UnityEngine.Random.Range(-30, 30)), 0.9f, 0.9f, 1.5f);

			AudioAssistant.Instance.Shot(rainbow.AudioFXData.MoveClipName, animDuration - 0.2f);

			var rainbowShapeRenderers = rainbow.artRootComponent.GetRenders();

			//Рейнбу перемещается именно в порядке отображения, из-за этого некоторые спрайты могли накладываться, добавляю им небольшой сдвиг Z
			for (int i = 0; i < rainbowShapeRenderers.Length; i++)
			{
				rainbowShapeRenderers[i].sortingOrder += 100;
			}
			
			yield return new WaitForSeconds(0.3f);
			
			// Refreshes the bar to the current _energy, which holds any energy gathered since the
			// reset.
			HUDController.Instance.GetEnergyBar().PlayRefreshAnim();

			if (GameController.Instance.IsUserReadyForTournaments())
				HUDController.Instance.GetEnergyBar().SetX3Score(true);
			HUDController.Instance.SetScore(_energy, (float) _energy / _maxEnergyForRainbow);

			yield return new WaitForSeconds(animDuration - 0.25f);

			// Undoes the +100 sorting offset after the flight, using the same renderer array.
			for ( int i = 0; i < rainbowShapeRenderers.Length; i++)
			{
				rainbowShapeRenderers[i].sortingOrder -= 100;
			}

			// Released before Matching(-1); on every path out of this routine _spendingEnergy ends
			// false.
			_spendingEnergy = false;
			
			SessionAssistant.Instance.Matching(-1);
			
			yield break;
		}

		/// <summary>
		/// Both branches require a replaceable chip; the random pick can come back null when no
		/// slot passes, which SpentEnergyRoutine handles.
		/// </summary>
		void GenerateRainbowSlot(out Slot randomSlot)
		{
			if (SpentEnergyExternalPredicate != null)
			{
				randomSlot = FieldAssistant.Instance.GetRandomSlot(null,
					(x) => FieldAssistant.Instance.CanReplaceChip(x, true, true) &&
					       FieldAssistant.Instance.IsAnyNearSlot(x, SpentEnergyExternalPredicate));		
			}
			else
			{
				randomSlot = FieldAssistant.Instance.GetRandomSlot(null,
					(x) => FieldAssistant.Instance.CanReplaceChip(x, true, true) &&
					       !_lockReplaceIds.Contains(x.GetChip().id) && FieldAssistant.Instance.IsRainbowCanSwap(x));		
			}
		}

		/// <summary>
		/// A bundle is tracked once per booster kind present, not per unit, then places powerups
		/// and rainbows on random valid slots, adds hammers and swaps to the inventory, and adds
		/// time or moves according to the session type. Time, moves and bundles return true, and
		/// the session continues when the limit is above zero after the addition.
		/// </summary>
		public virtual bool ApplyGoods(Goods goods)
		{
			if (goods is ExtraBundle)
			{
				var bundle = goods as ExtraBundle;

				if (bundle.BombsCount > 0)
				{
					Achievements.Instance.TrackUseBooster(BoosterType.Bomb);
				}
				
				if (bundle.DynamiteCount > 0)
				{
					Achievements.Instance.TrackUseBooster(BoosterType.Dynamite);

				}
				
				if (bundle.WarheadsCount > 0)
				{
					Achievements.Instance.TrackUseBooster(BoosterType.Warhead);
				}

				if (bundle.LightningCount > 0)
				{
					Achievements.Instance.TrackUseBooster(BoosterType.MixAndDouble);
				}

				if (bundle.HammerCount > 0)
				{
					Achievements.Instance.TrackUseBooster(BoosterType.Broom);
				}
				
				if (bundle.SwapCount > 0)
				{
					Achievements.Instance.TrackUseBooster(BoosterType.Swap);
				}

				// Each call replaces one random chip; the first argument is the powerup kind and
				// the predicate keeps bombs away from rainbows.
				for (var i = 0; i < bundle.BombsCount; ++i)
					FieldAssistant.Instance.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);
				
				for (var i = 0; i < bundle.DynamiteCount; ++i)
					FieldAssistant.Instance.ReplaceRandomChipToPowerup(2, RandomSlotForBombCondition);
				
				for (var i = 0; i < bundle.WarheadsCount; ++i)
					FieldAssistant.Instance.ReplaceRandomChipToPowerup(3, RandomSlotForBombCondition);
				
				for (var i = 0; i < bundle.MegaBombCount; ++i)
					FieldAssistant.Instance.ReplaceRandomChipToPowerup(4, RandomSlotForBombCondition);
				
				for (var i = 0; i < bundle.DepthBombCount; ++i)
					FieldAssistant.Instance.ReplaceRandomChipToPowerup(5, RandomSlotForBombCondition);
					
				for (var i = 0; i < bundle.LightningCount; ++i)
					FieldAssistant.Instance.ReplaceRandomChipToRainbow(RandomSlotForRainbowCondition);
					
				if(bundle.HammerCount>0)
					GameController.Instance.AddBooster(BoosterType.Broom, bundle.HammerCount);

				if(bundle.SwapCount>0)
					GameController.Instance.AddBooster(BoosterType.Swap, bundle.SwapCount);

				HUDController.Instance.RefreshBoosterButtons();

				if (_timerSession)
				{
					TimeLeft += bundle.TimeAdd;
					OnTimeAdd?.Invoke(bundle.TimeAdd);

					if (TimeLeft > 0)
						SessionAssistant.Instance.ContinueSession();
				}
				else
				{
					MovesCount += bundle.MovesCount;
					OnMovesAdd?.Invoke(bundle.MovesCount);

					if (MovesCount > 0)
						SessionAssistant.Instance.ContinueSession();
				}

				return true;
			}

			if (goods is ExtraTime)
			{
				TimeLeft += (goods as ExtraTime).Count;
				OnTimeAdd?.Invoke((goods as ExtraTime).Count);

				if (TimeLeft > 0)
					SessionAssistant.Instance.ContinueSession();

				return true;
			}

			// Going through MovesCount means the HUD updates; because the value rises,
			// MovesCountChanged does not run.
			if (goods is ExtraMoves)
			{
				MovesCount += (goods as ExtraMoves).Count;
				OnMovesAdd?.Invoke((goods as ExtraMoves).Count);

				if (MovesCount > 0)
					SessionAssistant.Instance.ContinueSession();

				return true;
			}

			// Moves the lizards down by the given count and continues the session unless the
			// lizard logic is still failed; this branch then reaches the final false return.
			if (goods is ReturnLizards && HasMiniLogic<LizardMiniLogic>())
			{
				var lizMiniLogic = GetMiniLogic<LizardMiniLogic>();
				lizMiniLogic.MoveLizardsDown((goods as ReturnLizards).Count);
				if (!lizMiniLogic.IsFailed)
				{
					SessionAssistant.Instance.ContinueSession();
				}
			}

			return false;
		}

		/// <summary>
		/// Detects the first move when _movesCount leaves its starting value; ProcessFirstMove sets
		/// IsFirstMoveMaked, so the loop ends without another yield. The routine then waits for the
		/// moves to run out, locks input and waits until the session can finish and is idle. A
		/// level that is not complete at that point fails. A completed level is finished by
		/// TryFinishLevel, which stops this routine.
		/// </summary>
		protected virtual IEnumerator MainRoutine()
		{
			while (!IsFirstMoveMaked)
			{
				if (_movesCount == _startMovesCount)
					yield return 0;
				else
					ProcessFirstMove();
			}

			while (MovesCount > 0)
				yield return 0;

			ControlAssistant.Instance.LockInput();

			if (SessionAssistant.Instance == null)
			{
				AppUtils.LogToUnityServerWithLevel("[LevelLogic.MainRoutine] SessionAssistant.main == null");
				yield break;
			}

			yield return StartCoroutine(Utils.WaitFor(SessionAssistant.Instance.CanIFinish, 0.5f));

			if (((CollectLevelLogic)this).Collecting == null) {
				AppUtils.LogToUnityServerWithLevel("[LevelLogic.MainRoutine] IsComplete Error! collecting == null");
				yield break;
			}
			
			while (!SessionAssistant.Instance.CanIWait())
				yield return 0;

			if (!IsComplete)
			{
				// The count is forced to 0 through the property before the failure is reported,
				// which also updates the HUD.
				MovesCount = 0;

				_failsCount++;

				_mainRoutineRef = null;
				SessionAssistant.Instance.PauseSession();

				_finishHandler.OnLevelWasFailed();
			}
		}

		/// <summary>
		/// The clock starts only after the first move. It ticks every 0.1 s and subtracts time only
		/// while the session is playing, so pauses do not count: 30 s takes 300 playing ticks. When
		/// time runs out without completion, the level fails and NoTimeRoutine pauses the session.
		/// </summary>
		protected virtual IEnumerator TimerRoutine()
		{
			while (!IsFirstMoveMaked)
			{
				if (_movesCount == _startMovesCount)
					yield return 0;
				else
					ProcessFirstMove();
			}

			if (SessionAssistant.Instance == null)
			{
				AppUtils.LogToUnityServerWithLevel("[LevelLogic.TimerRoutine] SessionAssistant.main == null");
				yield break;
			}

            WaitForSeconds wait_100 = new WaitForSeconds(0.1f);
            
			while (TimeLeft > 0)
			{
				yield return wait_100;

				if (SessionAssistant.Instance.IsPlaying)
					TimeLeft -= 0.1f;
			}

			ControlAssistant.Instance.LockInput();

			yield return StartCoroutine(Utils.WaitFor(SessionAssistant.Instance.CanIFinish, 0.5f));

			if (((CollectLevelLogic)this).Collecting == null) {
				AppUtils.LogToUnityServerWithLevel("[LevelLogic.TimerRoutine] IsComplete Error! collecting == null");
				yield break;
			}

			if (!IsComplete)
			{
				_timeLeft = 0f;

				_failsCount++;

				_timerRoutineRef = null;
				StartCoroutine(NoTimeRoutine());
			}
		}

		/// <summary>
		/// Spawns one pooled coin per count at the chip's position and flies it to collect-panel
		/// slot 14, the slot FinishLevelRoutine fills with the coin total. Each coin is counted
		/// when its own flight ends.
		/// </summary>
		private void CollectCoinsFromBombs(Transform trans, int coinsCount)
		{
			if (trans == null)
				return;
			
			var coinsSlotPanel = HUDController.Instance.GetCollectPanelSlotPos(14);   	
			
			if(coinsSlotPanel!=null)
			{
				for (var i = 0; i < coinsCount; ++i)
				{
					var flyCoin = PoolManager.Instance.FlyCoin_Pool.GetObject().Spawn(null, trans.position).gameObject;

					var flyAnimation = flyCoin.GetComponent<FlyAnimation>();

					var duration = flyAnimation.FlyTo(coinsSlotPanel.Value, 1f, 1f);

					StartCoroutine(AddCollectSlotValue(flyCoin, 14, 1, duration));
				}
			}
		}
		
        /// <summary>
        /// Flies one pooled bubble per count to the energy bar and waits for the longest flight, at
        /// least 0.5 s, then for any running spend. The energy is then added and clamped to
        /// capacity: with capacity 10, 8 + 4 stores 10 and the 2 extra points are dropped. A full
        /// bar resets to 0 and starts SpentEnergyRoutine.
        /// </summary>
        private IEnumerator CollectEnergyFromBombs(Transform trans, int count, int energy)
		{
			if (trans == null)
			{
				yield break;
			}

			var bubbles = HUDController.Instance.GetEnergyBar().bubblesPS;
			Vector3 slotPos = bubbles.transform.position;
			float maxDuration = 0.5f;

			for (int i = 0; i < count; ++i)
			{
				var bubblePS = PoolManager.Instance.FlyEnergy_Pool.GetObject();
				var flyBubble = bubblePS.Spawn(null, trans.position);

				var flyAnimation = flyBubble.GetComponent<FlyAnimation>();

				var duration = flyAnimation.FlyTo(slotPos, 1f, 1f);
				if(duration > maxDuration)
				{
					maxDuration = duration;
				}

				// Each bubble despawns 0.5 s after its own flight ends.
				flyBubble.Invoke("Despawn", duration + 0.5f);
			}

			yield return new WaitForSeconds(maxDuration);

			while (_spendingEnergy)
				yield return 0;	

			AudioAssistant.Instance.Shot("CollectEnergy", 0f);

			_energy = Mathf.Min(_maxEnergyForRainbow, _energy + energy);

			HUDController.Instance.SetScore(_energy, (float) _energy / _maxEnergyForRainbow);

			if (_energy == _maxEnergyForRainbow)
			{
				_energy = 0;
				StartCoroutine(SpentEnergyRoutine());
				AnalyticsCollector.OnEnergyCollected();
			}
		}

		/// <summary>
		/// Counts after the flight delay, so the panel grows as coins arrive. Each call adds to
		/// both the coin and the bomb totals, then returns the object to its pool, or destroys it
		/// if it is not pooled.
		/// </summary>
		private IEnumerator AddCollectSlotValue(GameObject go, int slotId, int count, float delay)
		{
            WaitForSeconds wait = new WaitForSeconds(delay);

            yield return wait;

			_collectedCoinsCount += count;
			_collectedBombsCount += count;
			
			AudioAssistant.Instance.Shot("CoinAdd", 0f);

			HUDController.Instance.SetCollectPanelSlotData(slotId, _collectedCoinsCount);

			var spawnedPool = go.GetComponent<IUnityPoolable>();

			if (spawnedPool != null)
				spawnedPool.Despawn();
			else
				Destroy(go);
		}

		public void CheckComplete()
		{
			TryFinishLevel();
		}

		/// <summary>
		/// Puts the bomb rocket on the player's selected slot when there is one, forceRandom is
		/// false and the slot passes the bomb condition; otherwise it replaces a random valid chip.
		/// The selection is deactivated after the chip is hidden.
		/// </summary>
		internal BombRocket CheatGenerateBombRocket(int power, bool forceRandom = false)
		{
			var visitor = ControlAssistant.Instance.GetCurrentVisitor<DefaultHandlerVisitor>();
			Slot slot = null;
			
			if (visitor != null) {
				slot =  visitor.GetSelectedSlot();
			}

			if (!forceRandom && slot && RandomSlotForBombCondition(slot))
			{
				slot.GetChip().HideChip();
				ControlAssistant.Instance.GetCurrentVisitor<DefaultHandlerVisitor>().OnDeactivate();
				var r = FieldAssistant.Instance.GetNewChip<BombRocket>("Bomb_Rocket", slot, true);
				r.Initialize(power);
				return r;
			}

			return FieldAssistant.Instance.ReplaceRandomChipToBombRocket(RandomSlotForBombCondition, power);
		}
		
		/// <summary>
		/// Same pattern as CheatGenerateBombRocket, with the bomb prefab chosen by its power
		/// suffix.
		/// </summary>
		internal Bomb CheatGenerateBomb(int bombPower, bool forceRandom = false)
		{
			var visitor = ControlAssistant.Instance.GetCurrentVisitor<DefaultHandlerVisitor>();
			Slot slot = null;
			
			if (visitor != null) {
				slot =  visitor.GetSelectedSlot();
			}

			if (!forceRandom && slot && RandomSlotForBombCondition(slot))
			{
				slot.GetChip().HideChip();
				ControlAssistant.Instance.GetCurrentVisitor<DefaultHandlerVisitor>().OnDeactivate();
				return FieldAssistant.Instance.GetNewChip<Bomb>("Bomb_R" + bombPower, slot, true);
			}

			return FieldAssistant.Instance.ReplaceRandomChipToPowerup(bombPower, RandomSlotForBombCondition);
		}

		/// <summary>
		/// Uses the selected slot when it can take a rainbow, otherwise a random slot passing the
		/// rainbow condition.
		/// </summary>
		internal void CheatGenerateRainbow()
		{
			var visitor = ControlAssistant.Instance.GetCurrentVisitor<DefaultHandlerVisitor>();
			Slot slot = null;
			
			if (visitor != null) {
				slot =  visitor.GetSelectedSlot();
			}
			if (slot && RandomSlotForRainbowCondition(slot))
			{
				slot.GetChip().HideChip();
				ControlAssistant.Instance.GetCurrentVisitor<DefaultHandlerVisitor>().OnDeactivate();
				FieldAssistant.Instance.GetNewChip<Rainbow>("Rainbow", slot, true);
			}
			else
			{
				FieldAssistant.Instance.ReplaceRandomChipToRainbow(RandomSlotForRainbowCondition);
			}
		}

		/// <summary>
		/// Waits for an idle session before pausing it after the time ran out.
		/// </summary>
		protected virtual IEnumerator NoTimeRoutine()
		{
			while (!SessionAssistant.Instance.CanIWait()) {
				yield return 0;
			}
			SessionAssistant.Instance.PauseSession();

			Debug.LogError("TIME UP WINDOW HAS BEEN DELETED");
		}

		/// <summary>
		/// Runs only once per level: it needs IsComplete, and it sets _finished before starting the
		/// finish routine. It closes the tutorial animation window and the info popup, locks input,
		/// stops any tutorial and saves when the level counted as started.
		/// </summary>
		protected void TryFinishLevel()
		{
			if (IsComplete && !IsFinished) {
				UIMatch3FUEAnimationWindow animWindowRef = UIMainController.Instance.GetWindow<UIMatch3FUEAnimationWindow>("Match3FUEAnimationPopUp");

				if (animWindowRef != null && animWindowRef.CurrentState == UIBaseWindow.WindowState.Opened) {
					animWindowRef.CloseWindow();
				}

				UISimpleInfoPopUp availPopup = HUDController.Instance.availPopUp;
				if (availPopup != null && availPopup.CurrentState == UIBaseWindow.WindowState.Opened) {
					availPopup.CloseWindow();
				}
				
				ControlAssistant.Instance.LockInput();

				_finished = true;

				SessionAssistant.Instance.canMatchSolution = false;
				AppUtils.EnableScreenSleep(false);
				
				AnalyticsCollector.CacheMovesCount();

				if (FUEController.fueInProgress)
				{
					FUEController.fueInProgress.StopTutor();
				}

				if (_finishHandler.CheckLevelWasStarted)
				{
					Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
				}
				 
				StartCoroutine(FinishLevelRoutine());
			}
		}

		/// <summary>
		/// With a completion reward, the coin total restarts at the reward value and the bomb count
		/// at 0. In a move-limit level the routine then shows the win text, turns leftover moves
		/// into coins and tournament points, detonates remaining powerups and waits for an idle
		/// session. In both modes it waits for processing to end, hides the field, ends the session
		/// and reports the result.
		/// </summary>
		public IEnumerator FinishLevelRoutine(bool forceFinish = false)
		{
			if (_finishHandler.RewardForLevelComplete)
			{
				_collectedCoinsCount = _rewardForLevelComplete;
				_collectedBombsCount = 0;
				
				HUDController.Instance.ResetProgress();
				yield return new WaitForSeconds(0.2f);
				HUDController.Instance.ProgressPanel.particle.Play();
				yield return new WaitForSeconds(0.3f);
				HUDController.Instance.AddSlotToCollectPanel(14);
				HUDController.Instance.SetCollectPanelSlotData(14, _collectedCoinsCount);
				yield return new WaitForEndOfFrame();
			}
				
			if (_timerSession)
			{
				StopCoroutine(_timerRoutineRef);
				_timerRoutineRef = null;
			}
			else
			{
				if (_mainRoutineRef != null)
					StopCoroutine(_mainRoutineRef);
				
				_mainRoutineRef = null;

				var match3UIWindow = UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window");
				
				bool isTextShowing = true;
				match3UIWindow.ShowWinText(2.0f,(bool x)=>{isTextShowing = x;});
				
				while (isTextShowing) {
					yield return 0;
				}

                if (_finishHandler.RewardForLevelComplete) {
                    Vector3 originalScale, slotEndPos;
                    UIFlyingAnimParams animData;
                    
                    bool animPlay = false;

                    if (_movesCount > 0)
                    {
                        animPlay = true;

                        // The animation reports a running total x, so only the difference to the
                        // last value is added: with 5 moves left, x goes 1 to 5, adding one coin
                        // each time while the moves display counts down from 4 to 0.
                        int prevCoinsValue = 0;

                        originalScale = UIMainController.Instance.GetUICanvas().GetComponent<RectTransform>().localScale;

                        slotEndPos = HUDController.Instance.ProgressPanel.GetSlot(14).endPointForAnim.position;

                        animData = new UIFlyingAnimParams()
                        {
                            startPoint     = HUDController.Instance.ProgressPanel.movesCountRoot.position,
                            startWorldRect = HUDController.Instance.ProgressPanel.movesCountRoot.GetWorldRect(originalScale),
                            endPoint       = slotEndPos,
                            endWorldRect   = HUDController.Instance.ProgressPanel.GetSlot(14).endPointForAnim.GetWorldRect(originalScale),
                            callback       = () => animPlay = false,

                            endFlyingItem = (x) =>
                                            {
                                                HUDController.Instance.ProgressPanel.SetMovesCount(_movesCount - x);

                                                _collectedCoinsCount += x - prevCoinsValue;
                                                prevCoinsValue = x;

                                                AudioAssistant.Instance.Shot("CoinAdd", 0f);

                                                HUDController.Instance.SetCollectPanelSlotData(14, _collectedCoinsCount);
                                            },
                            
                            flyingAnimType    = FlyingElementAnimType.M3Arc,
                            totalRewardCount  = _movesCount,
                            delayStep         = 0.15f
                        };

                        match3UIWindow.AnimController.PlayCoinsAnimation(animData);

                        if (GameController.Instance.IsUserReadyForTournaments())
                        {
                            AddTournamentPoints(_movesCount*_endTPointsCoef, HUDController.Instance.ProgressPanel.movesCountRoot.position,
                                FlyingElementAnimType.M3ArcWithScale);
                        }
                    }

                    // Bomb matching is turned off before the remaining powerups are set off.
                    SessionAssistant.Instance.CanMatchingBombs(false);

                    yield return 0;
                        
                    yield return StartCoroutine(CollapseAllPowerups());

                    // Waits for the coin flight callback as well, so the moves display is zeroed
                    // only after both finish.
                    while (animPlay)
                        yield return 0;

                    HUDController.Instance.ProgressPanel.SetMovesCount(0);
                }
                else
                {
                    if (_movesCount > 0 && GameController.Instance.IsUserReadyForTournaments())
                    {
                        AddTournamentPoints(_movesCount*_endTPointsCoef, HUDController.Instance.ProgressPanel.movesCountRoot.position,
                            FlyingElementAnimType.M3ArcWithScale);
                    }

                    SessionAssistant.Instance.CanMatchingBombs(false);

                    yield return 0;

                    yield return StartCoroutine(CollapseAllPowerups());
                }

                while (!SessionAssistant.Instance.CanIWait()) {
                    yield return 0;
                }
                
			}

			// Waits until SessionAssistant reports no processing left, then stops play before the
			// field hides.
			while (SessionAssistant.Instance.processing > 0)
				yield return 0;

			SessionAssistant.Instance.isPlaying = false;

			yield return StartCoroutine(FieldCamera.Instance.HideFieldRoutine());
			
			SessionAssistant.Instance.EndSession();

			if (forceFinish)
			{
				// On a forced finish, the reward and the coin total are each clamped to 0 to 100,
				// and leftover moves of a move-limit level are turned into points without animation.
				_rewardForLevelComplete = Mathf.Clamp(_rewardForLevelComplete, 0, 100);
				_collectedCoinsCount    = Mathf.Clamp(_collectedCoinsCount, 0, 100);
				if (!_timerSession)
					_tournamentPoints  += _movesCount * _endTPointsCoef;
			}

			// The second value is the coins earned beyond the reward: a reward of 50 and a total
			// of 57 gives 7.
			LevelFinishData levelFinishData = new LevelFinishData(CurrLevelId, _rewardForLevelComplete,
				_collectedCoinsCount - _rewardForLevelComplete, _collectedBombsCount,
				_collectedCoinsCount, IsTimerSession, _tournamentPoints);

			_finishHandler.OnLevelWasFinished(levelFinishData);
			
			AppUtils.EnableScreenSleep(true);
		}

		/// <summary>
		/// Spends leftover moves in batches of up to 6, one powerup each, then detonates them
		/// before the next batch: 14 moves give batches of 6, 6 and 2. Each decrement goes through
		/// MovesCount and so runs MovesCountChanged. Random.Range(0, 2) on ints returns 0 or 1.
		/// </summary>
		protected virtual IEnumerator ConvertLastMovesToPowerups()
		{
			yield return StartCoroutine(CollapseAllPowerups());

			int count = 0;
			WaitForSeconds wait_100 = new WaitForSeconds(0.1f);

			while (MovesCount > 0)
			{
				count = Mathf.Min(MovesCount, 6);

				while (count > 0)
				{
					count--;
					MovesCount -= 1;

					Slot slot = FieldAssistant.Instance.GetRandomSlotToReplaceChip();

					if (slot)
					{
						PoolManager.Instance.BombAppearEffect_Pool.GetObject().Spawn(null, slot.transform.position);
						FieldAssistant.Instance.AddPowerup(slot.x, slot.y, UnityEngine.Random.Range(0, 2));
					}
					yield return wait_100;
				}

				yield return new WaitForSeconds(1.1f);

				yield return StartCoroutine(CollapseAllPowerups());
			}
		}

		/// <summary>
		/// Time is first cut to whole seconds, then each powerup costs 5 seconds, with up to 6 per
		/// batch: 23 s gives ceil(4.6) = 5 powerups, leaving 18, 13, 8, 3 and then 0. A remainder
		/// under 1 s is zeroed so the loop ends. Each powerup appears halfway through its appear
		/// effect.
		/// </summary>
		protected virtual IEnumerator ConvertLeftTimeToPowerups()
		{
			yield return StartCoroutine(CollapseAllPowerups());

			int count = 0;
			WaitForSeconds wait_100 = new WaitForSeconds(0.1f);

			TimeLeft = (int)TimeLeft;
			while (TimeLeft > 0f)
			{
				count = Mathf.Min(Mathf.CeilToInt(TimeLeft / 5f), 6);

				while (count > 0)
				{
					count--;

					TimeLeft = Mathf.Max(0f, TimeLeft - 5f);

					if (TimeLeft < 1f)
					{
						TimeLeft = 0f;
					}

					Slot slot = FieldAssistant.Instance.GetRandomSlotToReplaceChip();

					if (slot)
					{
						var effect = PoolManager.Instance.BombAppearEffect_Pool.GetObject().Spawn(null, slot.transform.position);
						FieldAssistant.Instance.AddPowerupWithDelay(slot.x, slot.y, UnityEngine.Random.Range(0, 2), effect.GetActualDuration()/2f);
					}
					yield return wait_100;
				}

				yield return new WaitForSeconds(1.1f);

				yield return StartCoroutine(CollapseAllPowerups());
			}
		}

        /// <summary>
        /// Waits for an idle session, gathers rainbows then bombs and sets them off one by one, 0.2
        /// s apart, then waits for idle again. Chips destroyed by earlier blasts test false and are
        /// skipped. It also sets the end tournament multiplier to 1.5.
        /// </summary>
        protected virtual IEnumerator CollapseAllPowerups()
        {
            while (!SessionAssistant.Instance.CanIWait())
                yield return 0;

            List<Chip> powerups = FindRainbows();
            powerups.AddRange(FindBombs());

            SessionAssistant.Instance.EventCount++;

            powerups.Sort((a, b) => { return UnityEngine.Random.value > 0.5f ? 0 : 1; });

            _tPointsMultiplier = 1.5f;

            for (int i = 0; i < powerups.Count; i++){  

                if (powerups[i]){

                    // The destroy lock is lifted so the chip can be removed when it goes off.
                    powerups[i].LockDestroy = false;

                    if(powerups[i] is Rainbow){
                        
                        var rainbow = powerups[i].GetComponent<Rainbow>();

                        if (rainbow != null){
                            rainbow.DestroyLikeBomb();
                        }
                    }
                    else if(powerups[i] is Bomb){
                        (powerups[i] as Bomb).ActivatePowerupNow();
                    }
                    
                    yield return new WaitForSeconds(0.2f);
                }
            }

            while (!SessionAssistant.Instance.CanIWait())
                yield return 0;
		}		

		/// <summary>
		/// Keeps only chips that still exist by Unity's destroyed-object check.
		/// </summary>
		public List<Chip> FindBombs()
		{
			var foundBombs = new List<Chip>();
			foreach (var bomb in FieldAssistant.Instance.GetChips<Bomb>())
			{
				if (bomb)
					foundBombs.Add(bomb);
			}

			return foundBombs;
		}

		public List<Chip> FindRainbows()
		{
			var foundRainbows = new List<Chip>();
			foreach (var rainbow in FieldAssistant.Instance.GetChips<Rainbow>())
			{
				if (rainbow)
					foundRainbows.Add(rainbow);
			}

			return foundRainbows;
		}
		
		/// <summary>
		/// False when the level has no mini logics at all or none of this type.
		/// </summary>
		public bool HasMiniLogic<T>() where T : LevelMiniLogic
		{
			if (_miniLogics.Count < 1) {
				return false;
			}
			return _miniLogics.ContainsKey(typeof(T));
		}

		/// <summary>
		/// The indexer throws when the type is missing, so callers check HasMiniLogic first.
		/// </summary>
		public T GetMiniLogic<T>() where T : LevelMiniLogic
		{
			return _miniLogics[typeof(T)] as T;
		}
		
		protected int GetStarsCount()
		{
			return 1;
		}
		
		/// <summary>
		/// With 10 moves and 2 powerups, 12 is scaled by a factor from 1.2 to 2, giving 14 to 24
		/// coins.
		/// </summary>
		protected int GetCoinsCount(int movesCount, int powerupCount)
		{
			return Mathf.RoundToInt((movesCount + powerupCount) * UnityEngine.Random.Range(1.2f, 2f));
		}
		
		/// <summary>
		/// The points are added at once; the window only animates them from startPos.
		/// </summary>
		public void AddTournamentPoints(int points, Vector3 startPos, FlyingElementAnimType flyingElementAnimType)
		{
			_tournamentPoints += points;
			
			var match3UIWindow = UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window");
			match3UIWindow.PlayTournamentPointsAnim(points, startPos, flyingElementAnimType);
		}
		
		

		/// <summary>
		/// Lets collector substrates try to collect, water slots try to pass their chips on, and
		/// the nuts logic try to add a nut.
		/// </summary>
		public void MovementIDChanged()
		{
			List<Slot> collectorsSlots = FieldAssistant.Instance.allSlots.FindAll(x => x.GetSubstrate<Collector>());
			if(collectorsSlots.Count > 0)
            {
				for (int i = 0; i < collectorsSlots.Count ; i++)
					collectorsSlots[i].GetSubstrate<Collector>().TryCollectTarget();
			}	
			
			List<Slot> watersSlots = FieldAssistant.Instance.allSlots.FindAll(x => x.GetAbility<Water>());
			if(watersSlots.Count > 0)
            {
				for (int i = 0; i < watersSlots.Count ; i++)
					watersSlots[i].GetAbility<Water>().TrySkipChip();
			}

			if (HasMiniLogic<NutsMiniLogic>())
				GetMiniLogic<NutsMiniLogic>().TryAddNut();
				
		}

		/// <summary>
		/// Called from the MovesCount setter on each decrease, before the new value is stored. Each
		/// bomb changes its line explosion, snails move, and the transporter, lizard, yogurt and
		/// berry mini logics present advance one step.
		/// </summary>
		public void MovesCountChanged()
		{
			List<Bomb> foundBombs = FieldAssistant.Instance.GetChips<Bomb>();
			for (int i = 0; i < foundBombs.Count ; i++) {
				foundBombs[i].ChangeLineExplosion(0.5f);
			}


			List<Snail> snails = FieldAssistant.Instance.GetItems<Snail>();
			if(snails!=null)
				for (int i = 0; i < snails.Count; i++)
					snails[i].TryMove();

			if (HasMiniLogic<TransporterMiniLogic>())
				GetMiniLogic<TransporterMiniLogic>().MoveTransporters();

			if (HasMiniLogic<LizardMiniLogic>())
				GetMiniLogic<LizardMiniLogic>().TryMoveLizards();
				
			if (HasMiniLogic<YogurtMiniLogic>())
				GetMiniLogic<YogurtMiniLogic>().TryAddYogurt();
				
			if (HasMiniLogic<BerryWithStarMiniLogic>())
				GetMiniLogic<BerryWithStarMiniLogic>().TryAddBerryWS();

			// The steps tutorial is tried only while the saved schedule lacks "Steps";
			// TryStartMovesFUE adds that entry when it starts the tutorial.
			if (!Assets.Scripts.Core.StorageController.Instance.SavesData.ContainsScheduledFUE("Steps") && MovesCount <= 6)
			{
				TryStartMovesFUE();
			}
		}

		/// <summary>
		/// Uses the first tutorial entry for the current match-3 type and skips everything when
		/// tutorials are disabled. The "Steps" entry is saved only when a mechanic and a non-empty
		/// key are present and the tutorial starts.
		/// </summary>
		private void TryStartMovesFUE()
		{
			var setings = AssetBundlesLoader.Instance.GetFUESettings();

			int index = 0;
			var fue = setings.GetFUE(index, LevelLoadController.Instance.Match3Type);


			if (fue != null && !setings.disableFUE)
			{
				FUEController fueController = gameObject.AddComponent<FUEController>();
				
				var mechanic = fue.GetMechanic(LevelLoadController.Instance.Match3Type, index: index);
				
				var key = fue.key;
				if (mechanic && !string.IsNullOrEmpty(key))
				{
					fueController.StartTutor(key, mechanic);
					
					Assets.Scripts.Core.StorageController.Instance.SavesData.AddScheduledFUE("Steps");
				}
			}
		}
	}
}
