/*
 * Runs one match-3 play session: StartSession builds a CollectLevelLogic component, may start a
 * tutorial, and launches three coroutines that auto-match ready solutions, show hints and shuffle
 * a board with no moves. The public counters animate, matching, gravity, processing and waiting
 * are raised and lowered through the counting methods, and the CanI… predicates read them to
 * decide which phase may run. EventCount works as a change marker: the hint and shuffle routines
 * act only when it has grown since their last run. FindMoves tests each adjacent swap by really
 * swapping chips, analysing both slots and swapping back, and TryGenerateBombs turns matches of
 * four or more into bombs.
 */
using DG.Tweening;
using Match3Engine.FUE;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class SessionAssistant : MonoSingleton<SessionAssistant>
    {
        /// <summary>
        /// Static, so every SessionAssistant and every caller shares the one logic object created
        /// by StartSession; MovesCount, TimeLeft and the shuffle reload read or write through it.
        /// </summary>
        public static CollectLevelLogic logic;
        /// <summary>
        /// Reads 0 while no logic exists; the setter writes straight to logic and expects
        /// StartSession to have run.
        /// </summary>
        public int MovesCount
        {
            get
            {
                if (logic != null)
                    return logic.MovesCount;
                else return 0;
            }
            set
            {
                logic.MovesCount = value;
            }
        }
        public float TimeLeft
        {
            get
            {
                if (logic)
                    return logic.TimeLeft;
                else return 0;
            }
        }
        /// <summary>
        /// Reset to 0 by SoftReset and set to 1 by StartSession; each match, shuffle pass and hint
        /// stop adds one, which lets the hint and shuffle routines run again.
        /// </summary>
        public int EventCount { get; set; }
        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
        }

        /// <summary>
        /// Busy counters, each raised and lowered by the counting methods or by other components;
        /// zero means that phase is idle, and the CanI… methods combine them.
        /// </summary>
        [HideInInspector] public int animate;
        [HideInInspector] public int matching;
        [HideInInspector] public int gravity;
        [HideInInspector] public int processing;
        [HideInInspector] public int changes;
        [HideInInspector] public int waiting;
        [HideInInspector] public bool isPlaying;
        [HideInInspector] public bool showHint = true;
        /// <summary>
        /// One selection list per chip or booster type, created on first request by
        /// GetSelectedSlots and emptied by SoftReset.
        /// </summary>
        public Dictionary<Type, List<Slot>> SelectedSlots = new Dictionary<Type, List<Slot>>();
        public bool _debug;

        /// <summary>
        /// Gate for MatchSolution; set true by StartSession and false by EndSession and FullReset,
        /// so no match is processed outside a session.
        /// </summary>
        public bool canMatchSolution;
        public bool canMatchBombs = true;
        /// <summary>
        /// True from StartSession until the first shuffle check ends, so that check runs without
        /// the 1 second wait and shuffles silently.
        /// </summary>
        bool _checkStartShuffle;
        /// <summary>
        /// Last id handed out by GetMovementID; TryGenerateBombs places a bomb where the chip with
        /// the highest id sits.
        /// </summary>
        int _lastMovementId;

        /// <summary>
        /// Zeroes every busy counter and the movement id, then does the SoftReset work, so no phase
        /// stays blocked by a count left from the last session.
        /// </summary>
        public void FullReset()
        {
            animate = 0;
            gravity = 0;
            matching = 0;
            processing = 0;
            changes = 0;
            waiting = 0;
            _lastMovementId = 0;

            SoftReset();
            isPlaying = false;
            canMatchSolution = false;
            showHint = true;
        }

        /// <summary>
        /// Stops all coroutines, destroys the logic component and stops any running tutorial;
        /// unlike FullReset it leaves the busy counters and play flags as they are.
        /// </summary>
        public void SoftReset()
        {
            EventCount = 0;
            DeInitialize();
            if (FUEController.fueInProgress)
                FUEController.fueInProgress.StopTutor();
            SelectedSlots.Clear();
        }

        /// <summary>
        /// Always returns the same list object for a type, so callers change the shared selection
        /// in place rather than a copy.
        /// </summary>
        public List<Slot> GetSelectedSlots(Type t)
        {
            if (!SelectedSlots.ContainsKey(t))
            {
                SelectedSlots.Add(t, new List<Slot>());
            }
            return SelectedSlots[t];
        }

        /// <summary>
        /// Order matters: SoftReset first stops the old routines and destroys the old logic, and
        /// the new logic must exist before boosters are added and the moves count is shown.
        /// </summary>
        public void StartSession(int levelNum = 1)
        {
            SoftReset();

            HUDController.Instance.ResetToInitialState();
            isPlaying = true;
            canMatchSolution = true;

            // Added as a component on this GameObject and kept in the static field; DeInitialize
            // later destroys it.
            logic = gameObject.AddComponent<CollectLevelLogic>();
            logic.ABLevelData = LevelLoadController.Instance.ABLevelData;
            logic.Initialize(levelNum, FieldAssistant.Instance.fieldData);
            // Raises EventCount from 0 to 1, so the first hint and shuffle checks see a change and
            // run.
            EventCount += 1;

            // Infinity mode never starts a tutorial; every other mode asks the tutorial settings
            // for an item for this level.
            if (LevelLoadController.Instance.SequenceMode != LevelSequenceMod.InfinityMode)
                StartFUE();

            logic.AddBoostersOnField();

             switch (LevelLoadController.Instance.SequenceMode)
             {
                 case LevelSequenceMod.FUEMode:
                     HUDController.Instance.SetNoLevelNum();
                     break;
                 case LevelSequenceMod.DailyChallangeMode:
                     HUDController.Instance.SetSeqLevelNum(LevelLoadController.Instance.CurrSequenceNum, LevelLoadController.Instance.CurrSequenceLength);
                     break;
                 case LevelSequenceMod.InfinityMode:
                     HUDController.Instance.SetInfLevelNum();
                     break;
                 default:
                    HUDController.Instance.SetLevelNum(levelNum);
                     break;
             }

            HUDController.Instance.SetMovesCount(MovesCount);

            // Input is unlocked here only when no tutorial was started.
            if (FUEController.fueInProgress == null)
            {
                ControlAssistant.Instance.UnlockInput();
            }
            // The first ShuffleRoutine pass then waits without delay and, if the new board has no
            // moves, shuffles it without the popup.
            _checkStartShuffle = true;
            StartCoroutine(ShowingHintRoutine());
            StartCoroutine(ShuffleRoutine());
            StartCoroutine(FindingSolutionsRoutine());

            if (ResourceManager.GetGeneralSettings().DebugMode)
                Debug.Log("StartSession: New Session Started");
        }

        /// <summary>
        /// Stops the hint, shuffle and solution routines along with every other coroutine on this
        /// component, then tears down and destroys the level logic.
        /// </summary>
        public void DeInitialize()
        {
            StopAllCoroutines();
            if (logic != null)
            {
                logic.DeInitialize();
                Destroy(logic);
            }
        }

        /// <summary>
        /// Adds an FUEController and starts it only when an item exists for the loaded level and
        /// match3 type, the settings do not disable tutorials, the item yields a mechanic and its
        /// key is not empty.
        /// </summary>
        private void StartFUE()
        {
            FUESettings fueSettings = AssetBundlesLoader.Instance.GetFUESettings(null, "FUESettings");
            FUE.FUEItem fueItem = fueSettings.GetFUE(LevelLoadController.Instance.LoadedLevelNum, LevelLoadController.Instance.Match3Type, string.Empty);
            if (fueItem != null && !fueSettings.disableFUE)
            {
                FUEController fueController = gameObject.AddComponent<FUEController>();
                FUE.FUEMechanic mechanic = fueItem.GetMechanic(LevelLoadController.Instance.Match3Type, string.Empty, LevelLoadController.Instance.LoadedLevelNum);
                string fueKey = fueItem.key;
                if (mechanic && !string.IsNullOrEmpty(fueKey))
                    fueController.StartTutor(fueKey, mechanic);
            }
        }

        /// <summary>
        /// Clearing isPlaying idles FindingSolutionsRoutine, stops new shuffles in ShuffleRoutine
        /// and makes MatchSolution return early.
        /// </summary>
        public void PauseSession()
        {
            isPlaying = false;
            ControlAssistant.Instance.LockInput();
        }
        /// <summary>
        /// Resumes play: resets the logic with SoftRestart, shows the field, unlocks input and puts
        /// the HUD back.
        /// </summary>
        public void ContinueSession()
        {         
            isPlaying = true;
            logic.SoftRestart();
            FieldCamera.Instance.ShowField();
            ControlAssistant.Instance.UnlockInput();
            HUDController.Instance.HideAlice(true);
            HUDController.Instance.HideAlice(false);
            HUDController.Instance.HideInventory();
            HUDController.Instance.ShowHUD();               
        }
        /// <summary>
        /// Removes the field before SoftReset stops the coroutines and destroys the logic.
        /// </summary>
        public void EndSession()
        {
            isPlaying = false;
            canMatchSolution = false;
            ControlAssistant.Instance.LockInput();
            FieldAssistant.Instance.RemoveField();
            SoftReset();
        }

        /// <summary>
        /// Chips may animate only while no gravity step and no match is in progress.
        /// </summary>
        public bool CanIAnimate()
        {
            return gravity == 0 && matching == 0;
        }

        /// <summary>
        /// A match may run only while no animation and no gravity step is active.
        /// </summary>
        public bool CanIMatch()
        {
            return animate == 0 && gravity == 0;
        }

        public bool CanISeachSolutions()
        {
            return animate == 0;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads (animate == 0 &amp;&amp; matching
        /// == 0) || gravity &gt; 0: gravity already running may go on. Example: animate 1, matching
        /// 0, gravity 2 gives true; animate 1, gravity 0 gives false.
        /// </summary>
        public bool CanIGravity()
        {
            return animate == 0 && matching == 0 || gravity > 0;
        }

        /// <summary>
        /// Same rule as CanIGravity, but nothing may be waiting at all.
        /// </summary>
        public bool CanISolveGravity()
        {
            return waiting == 0 && (animate == 0 && matching == 0 || gravity > 0);
        }

        /// <summary>
        /// Used by the hint and shuffle routines: the board is settled when no animation, match or
        /// gravity step is active.
        /// </summary>
        public bool CanIWait()
        {
            return animate == 0 &&
            (matching == 0) &&
            (gravity == 0);
        }

        /// <summary>
        /// Like CanIWait, but processing must be zero too.
        /// </summary>
        public bool CanIFinish()
        {
            return animate == 0 &&
            (matching == 0) &&
            (gravity == 0) &&
            (processing == 0);
        }

        /// <summary>
        /// Tests every pair of neighbouring slots once, right neighbours then upper neighbours, and
        /// returns the swaps that give a match or involve two chips whose type is not defType. A
        /// move's potencial is the sum of what both slots would match after the swap; its solution
        /// is the stronger of the two.
        /// </summary>
        internal List<Move> FindMoves()
        {
            List<Move> moves = new List<Move>();

            int width = FieldAssistant.Instance.FieldWidth;
            int height = FieldAssistant.Instance.FieldHeight;

            Move move;
            Slot slot;
            Solution sol;
            string firstType = string.Empty;
            string secondType = string.Empty;
            // Empty slots count as this type, so a pair of empty slots is kept only when the swap
            // scores a match.
            string defType = "Berry";
            Field f = FieldAssistant.Instance.field;

            #region HORIZONTAL
            // x stops one short of width because x + 1 is read; with width 8 the pairs are (0,1)
            // through (6,7).
            for (int x = 0; x < width - 1; x++)
                for (int y = 0; y < height; y++)
                {
                    if (!f.slots[x, y])
                        continue;

                    if (!f.slots[x + 1, y])
                        continue;

                    // Two equal chips gain nothing from swapping, so the pair is skipped.
                    if (f.chips[x, y] == f.chips[x + 1, y])
                        continue;

                    move = new Move();
                    move.fromX = x;
                    move.fromY = y;
                    move.toX = x + 1;
                    move.toY = y;

                    // Swaps the chips on the board so MatchAnaliz sees the post-swap layout; the
                    // second AnalizSwap below swaps them back. If the swap is blocked by locks,
                    // both calls leave the board as it was.
                    AnalizSwap(move);

                    Slot fromSlot = FieldAssistant.Instance.GetSlot(move.fromX, move.fromY);
                    if (!fromSlot)
                    {
                        Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + move.fromX + "," + move.fromY + "]");
                        continue;
                    }
                    slot = fromSlot;
                    // Read after the swap, so this is the type of the chip now in fromSlot.
                    firstType = (slot.GetChip() != null) ? slot.GetChip().GetType().ToString() : defType;

                    sol = slot.MatchAnaliz();
                    if (sol != null)
                    {
                        move.potencial += sol.potencial;
                        move.solution = sol;
                    }

                    Slot toSlot = FieldAssistant.Instance.GetSlot(move.toX, move.toY);
                    if(!toSlot)
                    { 
                        Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + move.toX + "," + move.toY + "]");
                        continue;
                    }
                    slot = toSlot;
                    sol = slot.MatchAnaliz();
                    secondType = (slot.GetChip() != null) ? slot.GetChip().GetType().ToString() : defType;
                    if (sol != null)
                    {
                        // The to-slot's solution replaces the from-slot's when it scores more or
                        // when the from-slot had none; either way both scores add into potencial.
                        // Example: from gives 3, to gives 5, so solution is the to-slot's and
                        // potencial is 8.
                        if (move.potencial < sol.potencial || move.solution == null)
                            move.solution = sol;
                    }
                    if (sol != null)
                    {
                        move.potencial += sol.potencial;
                    }

                    // Swaps the chips back so the board is left as found.
                    AnalizSwap(move);
                    if (move.potencial != 0 || (firstType != defType && secondType != defType))
                        moves.Add(move);
                }
            #endregion

            #region VERTICAL
            // Same test as the horizontal pass, for each slot and the one above; y stops at height
            // - 2 because y + 1 is read.
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height - 1; y++)
                {

                    if (!f.slots[x, y])
                        continue;

                    if (!f.slots[x, y + 1])
                        continue;

                    if (f.chips[x, y] == f.chips[x, y + 1])
                        continue;

                    move = new Move();
                    move.fromX = x;
                    move.fromY = y;
                    move.toX = x;
                    move.toY = y + 1;

                    AnalizSwap(move);

                    Slot fromSlot = FieldAssistant.Instance.GetSlot(move.fromX, move.fromY);
                    if (!fromSlot)
                    {
                        Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + move.fromX + "," + move.fromY + "]");
                        continue;
                    }
                    slot = fromSlot;
                    firstType = (slot.GetChip() != null) ? slot.GetChip().GetType().ToString() : defType;

                    sol = slot.MatchAnaliz();
                    if (sol != null)
                    {
                        move.potencial += sol.potencial;
                        move.solution = sol;
                    }

                    Slot toSlot = FieldAssistant.Instance.GetSlot(move.toX, move.toY);
                    if (!toSlot)
                    {
                       Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + move.toX + "," + move.toY + "]");
                        continue;
                    }
                    slot = toSlot;
                    sol = slot.MatchAnaliz();
                    secondType = (slot.GetChip() != null) ? slot.GetChip().GetType().ToString() : defType;
                    if (sol != null)
                    {
                        if (move.potencial < sol.potencial || move.solution == null)
                            move.solution = sol;
                    }
                    if (sol != null)
                    {
                        move.potencial += sol.potencial;
                    }

                    AnalizSwap(move);
                    if (move.potencial != 0 || (firstType != defType && secondType != defType))
                        moves.Add(move);
                }
            #endregion

            return moves;
        }

        /// <summary>
        /// Scans the whole board each call; true when any slot already forms a match.
        /// </summary>
        public bool AnySolutionsExist()
        {
            return FindSolutions().Count > 0;
        }

        /// <summary>
        /// Runs MatchAnaliz on each slot in allSlots and collects the non-null results, so one line
        /// of chips may appear once per slot that reports it.
        /// </summary>
        private List<Solution> FindSolutions()
        {
            List<Solution> solutions = new List<Solution>();
            Solution sol;
            List<Slot> allSlots = FieldAssistant.Instance.allSlots;
            for (int idx = 0, siz = allSlots.Count; idx < siz; ++idx)
            {
                sol = allSlots[idx].MatchAnaliz();
                if (sol != null)
                {
                    solutions.Add(sol);
                }
            }
            return solutions;
        }

        /// <summary>
        /// Swaps the two chips in place only when both slots hold a chip and no lock is set on
        /// either chip or slot; otherwise nothing changes. Calling it twice on the same move
        /// restores the board.
        /// </summary>
        private void AnalizSwap(Move move)
        {
            Slot fromSlot = FieldAssistant.Instance.GetSlot(move.fromX, move.fromY);
            Slot toSlot = FieldAssistant.Instance.GetSlot(move.toX, move.toY);
            Chip fromItem = fromSlot.GetChip();
            Chip toItem = toSlot.GetChip();

            if (!fromItem || !toItem)
                return;

            if (fromItem.LockSwap || toItem.LockSwap)
                return;

            if (fromSlot.locked || toSlot.locked)
                return;

            if (fromSlot.LockSwap || toSlot.LockSwap)
                return;

            fromSlot.SetChip(toItem);
            toSlot.SetChip(fromItem);
        }

        /// <summary>
        /// Acts only during play with matching enabled and an existing field. The centre chip at
        /// solution.x, solution.y must be matchable and its slot match-unlocked; then the chips are
        /// either collapsed into a bomb or matched one slot at a time.
        /// </summary>
        public void MatchSolution(Solution solution)
        {
            if (!isPlaying)
                return;
            if (!canMatchSolution)
                return;

            if (FieldAssistant.HasInstance)
            {
                // Counts as an event even when a later check returns early.
                EventCount += 1;

                // generating bombs
                int solX = solution.x;
                int solY = solution.y;
                Slot slot = FieldAssistant.Instance.GetSlot(solX, solY);
                Chip bombItem = slot.GetChip();

                if (!bombItem.IsMatchable())
                    return;

                if (!slot.MatchUnlocked()) return;

                // Holds the chips at solution.slots followed by the centre chip last;
                // TryGenerateBombs reads its count and may remove one entry.
                List<Chip> cItems = new List<Chip>();

                for (int i = 0; i < solution.slots.Count; ++i)
                {
                    cItems.Add(FieldAssistant.Instance.GetSlot(solution.slots[i].x, solution.slots[i].y).GetChip());
                }
                cItems.Add(bombItem);

                bool weGeneratedBomb = TryGenerateBombs(solution, cItems);
                if (weGeneratedBomb)
                {
                    return;
                }
              
                // At least a line of three is needed: with lH 1 and rH 1 the sum is 2, so the row
                // is matched; with lH 1 and rH 0 nothing happens.
                if (solution.rH + solution.lH > 1 || solution.tV + solution.bV > 1)
                    foreach (Chip chip in cItems)
                    {
                        if (chip.parentSlot)
                            chip.parentSlot.ProcessMatch(true, true);
                        else
                            Debug.LogError("No parentSlot in solution chip: " + chip.name);
                    }

            }
        }

        /// <summary>
        /// For a match that runs only one way, drops one chip that is off the line so an L-shaped
        /// set counts as a straight line. Example, horizontal with Y values [5,5,5,6]: at i = 2 the
        /// Y changes, and since the last chip differs from the first, index 3 is removed. With
        /// [6,5,5,5] index 0 is removed. At most one chip is removed.
        /// </summary>
        public void CheckForLTiles(Solution sol, List<Chip> chips)
        {
            if (sol.h && !sol.v)
            {
                int index = -1;
                for (int i = 0; i < chips.Count - 1; i++)
                {
                    if (chips[i].Y != chips[i + 1].Y)
                    {
                        index = i;
                        if (i + 1 == chips.Count - 1)
                        {
                            if (chips[0].Y != chips[i + 1].Y)
                            {
                                index = chips.Count - 1;
                            }
                        }
                    }
                }
                if (index > -1)
                {
                    chips.RemoveAt(index);
                }
            }
            else
            if (sol.v && !sol.h)
            {
                int index = -1;
                for (int i = 0; i < chips.Count - 1; i++)
                {
                    if (chips[i].X != chips[i + 1].X)
                    {
                        index = i;
                        if (i + 1 == chips.Count - 1)
                        {
                            if (chips[0].X != chips[i + 1].X)
                            {
                                index = chips.Count - 1;
                            }
                        }
                    }
                }
                if (index > -1)
                {
                    chips.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Tells the logic that a move happened, then returns the next id; ids only grow during a
        /// session, so a larger id marks a later move.
        /// </summary>
        public int GetMovementID()
        {
            if (logic != null)
                logic.MovementIDChanged();
            return ++_lastMovementId;
        }

        /// <summary>
        /// Applies to sets of four or more chips; the bomb forms on the slot of the chip with the
        /// highest movementID, the one moved last. Returns true when a bomb was made so
        /// MatchSolution skips the normal match.
        /// </summary>
        bool TryGenerateBombs(Solution solution, List<Chip> chips)
        {
            if (chips.Count > 3)
            {
                int movementPosX = -1;
                int movementPosY = -1;
                int bestMovementID = -1;

                for (int i = 0; i < chips.Count; i++)
                {
                    if (chips[i].movementID > bestMovementID)
                    {
                        bestMovementID = chips[i].movementID;
                        movementPosX = chips[i].parentSlot.x;
                        movementPosY = chips[i].parentSlot.y;
                    }
                }

                // With 4 or 5 chips, a horizontal arm, a vertical arm and the diagonal between
                // them on the same side form a block, which gives a double-bonus bomb: type 0 for
                // 4 chips, type 1 for 5.
                if (chips.Count < 6 && canMatchBombs && AnimationAssistant.HasInstance)
                {
                    if (solution.rH > 0)
                    {
                        if (solution.tV > 0 && solution.diagTR > 0)
                        {
                            AnimationAssistant.Instance.CollapseChipsToBomb(chips.Count <= 4 ? 0 : 1,
                                movementPosX, movementPosY, chips, isDoubleBonus: true);
                            return true;
                        }
                        else if (solution.bV > 0 && solution.diagBR > 0)
                        {
                            AnimationAssistant.Instance.CollapseChipsToBomb(chips.Count <= 4 ? 0 : 1,
                                movementPosX, movementPosY, chips, isDoubleBonus: true);
                            return true;
                        }
                    }
                    if (solution.lH > 0)
                    {
                        if (solution.tV > 0 && solution.diagTL > 0)
                        {
                            AnimationAssistant.Instance.CollapseChipsToBomb(chips.Count <= 4 ? 0 : 1,
                                movementPosX, movementPosY, chips, isDoubleBonus: true);
                            return true;
                        }
                        else if (solution.bV > 0 && solution.diagBL > 0)
                        {
                            AnimationAssistant.Instance.CollapseChipsToBomb(chips.Count <= 4 ? 0 : 1,
                                movementPosX, movementPosY, chips, isDoubleBonus: true);
                            return true;
                        }
                    }
                }
                // Otherwise the type is chips.Count - 4 after any off-line chip is dropped: 4
                // chips give 0, 5 give 1, 6 give 2. If the drop leaves three chips, no bomb is
                // made.
                CheckForLTiles(solution, chips);
                if (chips.Count > 3 && canMatchBombs && AnimationAssistant.HasInstance)
                {
                    AnimationAssistant.Instance.CollapseChipsToBomb(chips.Count - 4, movementPosX, movementPosY, chips);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loops for the whole session; a shuffle check runs only once per EventCount rise and only
        /// while playing. TryShuffle is awaited, so a new check never starts while one is running.
        /// </summary>
        IEnumerator ShuffleRoutine()
        {
            int shuffleOrder = 0;
            float delay = 1.0f;
            Utils.WaitWhile wait_1s = new Utils.WaitWhile(CanIWait, delay);
            while (true)
            {
                // Right after StartSession the check is not delayed by the 1 second wait.
                if (_checkStartShuffle)
                    yield return new Utils.WaitWhile(CanIWait, 0f);
                else
                    yield return wait_1s;
                if (EventCount > shuffleOrder && IsPlaying)
                {
                    shuffleOrder = EventCount;
                    yield return StartCoroutine(TryShuffle(force: false));
                }
            }
        }

        /// <summary>
        /// Keeps matching the best ready solution. While solutions exist it loops without waiting
        /// for a delay. If the solution count stays the same, the match was likely not resolved:
        /// after 5 repeats it yields a frame per pass, and after 15 it waits the search delay and
        /// searches again, so it keeps running for the matches that come later.
        /// </summary>
        IEnumerator FindingSolutionsRoutine()
        {
            // counter counts passes in a row with the same solution count; prevSolutionsCount
            // holds last pass's count.
            int counter = 0;
            int solutionsCount = 0;
            int prevSolutionsCount = 0;
            float delay = .1f;

            Utils.WaitWhile wait_searchSolutions = new Utils.WaitWhile(CanISeachSolutions, delay);
            while (true)
            {
                if (isPlaying)
                {
                    var solutions = FindSolutions();
                    solutionsCount = solutions.Count;

                    if (solutionsCount > 0)
                    {
                        if (solutionsCount == prevSolutionsCount)
                        {
                            counter++;
                            if (counter > 5)
                                yield return null;
                            if (counter > 15)
                            {
                                counter = 0;
                                yield return wait_searchSolutions;
                                continue;
                            }
                        }
                        else counter = 0;
                        prevSolutionsCount = solutionsCount;

                        // Picks the solution with the highest potencial; on a tie the earlier one
                        // in FindSolutions order is kept.
                        Solution bestSolution = solutions[0];
                        foreach (var solution in solutions)
                        {
                            if (solution.potencial > bestSolution.potencial)
                                bestSolution = solution;
                        }

                        MatchSolution(bestSolution);
                    }
                    else
                    {
                        prevSolutionsCount = 0;
                        yield return wait_searchSolutions;
                    }
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Every 5 seconds, while hints are on, a hint is shown only if EventCount has changed
        /// since the last one, so any match, shuffle or hint stop enables the next hint.
        /// </summary>
        IEnumerator ShowingHintRoutine()
        {
            int hintOrder = 0;
            float delay = 5.0f;

            Utils.WaitWhile wait_5s = new Utils.WaitWhile(CanIWait, delay);
            while (true)
            {
                if (showHint)
                {
                    yield return wait_5s;
                    if (EventCount > hintOrder)
                    {
                        hintOrder = EventCount;
                        ShowHint();
                    }
                }
                else yield return null;
            }
        }

        /// <summary>
        /// Only the first check after a session start shuffles without the popup and waits; later
        /// ones show the popup, wait a second, play the sound, shuffle and hide it. Play resumes
        /// afterwards because Shuffle clears isPlaying.
        /// </summary>
        IEnumerator TryShuffle(bool force)
        {
            List<Move> moves = FindMoves();

            // No shuffle is made once the level's logic reports it complete.
            if (CanMakeShuffle(force, moves) && !logic.IsComplete)
            {
                if (_checkStartShuffle)
                {
                    _checkStartShuffle = false;
                    yield return StartCoroutine(Shuffle(force: false, moves: moves));
                    isPlaying = true;
                }
                else
                {
                    HUDController.Instance.ShowShufflePopup();
                    yield return new WaitForSeconds(1);
                    AudioAssistant.Instance.Shot("Shuffle");
                    yield return StartCoroutine(Shuffle(force, moves));
                    HUDController.Instance.HideShufflePopup();
                    yield return new WaitForSeconds(0.5f);
                    isPlaying = true;
                }
            }
            else _checkStartShuffle = false;
        }

        /// <summary>
        /// Returns true only when no usable move exists (unless force is set) and no free bomb or
        /// swappable rainbow is on the board. Moves without a solution are removed from the
        /// caller's list in place.
        /// </summary>
        bool CanMakeShuffle(bool force, List<Move> moves)
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited.
            for (int i = moves.Count - 1; i >= 0; --i)
            {
                if (moves[i] == null || moves[i].solution == null)
                    moves.RemoveAt(i);
            }

            if (moves.Count > 0 && !force)
                return false;
            // bombs check
            List<Bomb> bombs = FieldAssistant.Instance.GetChips<Bomb>();
            foreach (var b in bombs)
            {
                // A bomb counts as a usable move when its chip is free with the move lock ignored.
                if (b && b.parentSlot && FieldAssistant.Instance.IsChipFree(b.parentSlot, checkLockMove: false))
                    return false;
            }
            List<Rainbow> rainbows = FieldAssistant.Instance.GetChips<Rainbow>();

            foreach (var r in rainbows)
            {
                if (r && r.parentSlot && !r.LockSwap
                    && FieldAssistant.Instance.IsRainbowCanSwap(r.parentSlot))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Randomly swaps or moves free chips until at least one move exists and no ready match
        /// remains; force makes one pass. After 50 failed passes the level is reloaded instead.
        /// </summary>
        IEnumerator Shuffle(bool force, List<Move> moves)
        {
            // Stops the automatic matching while chips are moved and checked.
            isPlaying = false;
            List<Solution> solutions = FindSolutions();
            List<Slot> availSlots = new List<Slot>();
            // Only slots that are not locked take part, so locked chips stay where they are.
            foreach (Slot item in FieldAssistant.Instance.allSlots)
            {
                if (!FieldAssistant.Instance.IsSlotLocked(item))
                    availSlots.Add(item);
            }

            int counter = 50;
            // Repeats while a pass is forced, no move exists or a match is already on the board.
            // Example: after a pass with 2 moves and 0 solutions the loop ends.
            while (force || (moves.Count == 0 || solutions.Count > 0))
            {
                force = false;
                // Each pass raises EventCount, which also clears the way for a new hint.
                EventCount += 1;
                int rand = 0;

                // Pairs each slot with one picked by Random.Range(0, i - 1); the int overload
                // excludes its upper bound. Two free chips are swapped, and a free chip next to an
                // empty unlocked slot is moved into it.
                for (int i = 0; i < availSlots.Count; i++)
                {
                    rand = UnityEngine.Random.Range(0, i - 1);
                    bool canSwapPrimary = availSlots[i].GetChip() &&
                                             FieldAssistant.Instance.IsChipFree(availSlots[i], checkLockMove: true);
                    bool canSwapSecondary = availSlots[rand].GetChip() &&
                                             FieldAssistant.Instance.IsChipFree(availSlots[rand], checkLockMove: true);
                    if (canSwapPrimary && canSwapSecondary)
                        AnimationAssistant.Instance.SwapTwoItemNowForShuffle(availSlots[i].GetChip(), availSlots[rand].GetChip());
                    else if (canSwapPrimary && availSlots[rand].GetChip() == null && !FieldAssistant.Instance.IsSlotLocked(availSlots[rand]))
                        AnimationAssistant.Instance.MoveItemNowForShuffle(availSlots[i].GetChip(), availSlots[rand]);
                    else if (canSwapSecondary && availSlots[i].GetChip() == null && !FieldAssistant.Instance.IsSlotLocked(availSlots[i]))
                        AnimationAssistant.Instance.MoveItemNowForShuffle(availSlots[rand].GetChip(), availSlots[i]);
                }

                // Waits a frame before the moves and solutions are searched again.
                yield return null;

                moves = FindMoves();
                for (int i = moves.Count - 1; i >= 0; --i)
                {
                    if (moves[i] == null || moves[i].solution == null)
                        moves.RemoveAt(i);
                }
                solutions = FindSolutions();

                yield return null;

                // After 50 passes without a good board the level is reloaded; the moves count and
                // collecting progress read before the reload are written back afterwards.
                if (--counter <= 0)
                {
                    StopAllCoroutines();
                    HUDController.Instance.HideShufflePopup();

                    int currMovesCount = MovesCount;
                    CollectLevelLogic.CollectingProgressData[] currCollecting = logic.Collecting;
                    LevelLoadController.Instance.LoadCurrLevel();
                    FieldCamera.Instance.HideField();
                    FieldCamera.Instance.ShowField();
                    MovesCount = currMovesCount;
                    logic.Collecting = currCollecting;
                    isPlaying = true;
                    yield break;
                }
            }
            //fade and fade in effect
            List<Chip> list = new List<Chip>();
            foreach (Slot item in FieldAssistant.Instance.allSlots)
            {
                if (item.GetChip())
                {
                    // The shuffled flag is cleared on every chip, moved or not.
                    item.GetChip().shuffled = false;
                    if (item.GetChip().transform.position != item.transform.position)
                        list.Add(item.GetChip());
                }
            }

            foreach (Chip item in list)
            {
                item.transform.DOMove(item.parentSlot.transform.position, 0.5f).SetEase(Ease.InOutQuad);
                item.PlayAnimation("FadeOut", false);
            }
            yield return new WaitForSeconds(0.3f);
            foreach (Chip item in list)
            {
                item.PlayAnimation("FadeIn", false);
            }
            yield return new WaitForSeconds(0.2f);
            foreach (Chip item in list)
            {
                item.PlayAnimation("Idle", false);
            }
        }

        /// <summary>
        /// Chips currently flashing from the last hint; StopHintsAnim stops and clears them.
        /// </summary>
        List<Chip> _hintedChips = new List<Chip>();

        /// <summary>
        /// Picks one random move that has a solution and flashes the chips of that solution except
        /// the centre, plus the swap's from and to chips when they are not the centre. Nothing is
        /// shown when no such move exists.
        /// </summary>
        void ShowHint()
        {
            List<Move> moves = FindMoves();
            for (int i = moves.Count - 1; i >= 0; --i)
            {
                if (moves[i] == null || moves[i].solution == null)
                    moves.RemoveAt(i);
            }

            if (moves.Count == 0)
            {
                if (FieldAssistant.Instance.GetChips<Bomb>().Count == 0 &&
                    FieldAssistant.Instance.GetChips<Rainbow>().Count == 0)
                    Debug.Log("[SessionAssistant.ShowHint] : moves.Count == 0");

                return;
            }

            // Random.Range with ints excludes the upper bound, so any index from 0 to moves.Count
            // - 1 may be chosen.
            Move bestMove = moves[UnityEngine.Random.Range(0, moves.Count)];

            if (bestMove.solution == null)
            {
                Debug.Log("[SessionAssistant.ShowHint] : bestMove.solution == null");
                return;
            }

            _hintedChips.Clear();
            if (bestMove.solution.h)
            {
                // Walks the row from x - lH to x + rH. Example: x 4, lH 1, rH 2 flashes columns 3,
                // 5 and 6, skipping the centre at 4.
                for (int dx = bestMove.solution.x - bestMove.solution.lH; dx <= bestMove.solution.x + bestMove.solution.rH; dx++)
                {
                    if (dx == bestMove.solution.x)
                        continue;

                    Chip item = FieldAssistant.Instance.GetSlot(dx, bestMove.solution.y).GetChip();
                    item.Flashing(EventCount);
                    _hintedChips.Add(item);
                }
            }
            if (bestMove.solution.v)
            {
                // Same walk down the column, from y - bV to y + tV.
                for (int dy = bestMove.solution.y - bestMove.solution.bV; dy <= bestMove.solution.y + bestMove.solution.tV; dy++)
                {
                    if (dy == bestMove.solution.y)
                        continue;

                    Chip otherItem = FieldAssistant.Instance.GetSlot(bestMove.solution.x, dy).GetChip();
                    otherItem.Flashing(EventCount);
                    _hintedChips.Add(otherItem);
                }
            }
            if (bestMove.fromX != bestMove.solution.x || bestMove.fromY != bestMove.solution.y)
            {
                Chip hintChip_1 = FieldAssistant.Instance.GetSlot(bestMove.fromX, bestMove.fromY).GetChip();
                if (hintChip_1)
                {
                    hintChip_1.Flashing(EventCount);
                    _hintedChips.Add(hintChip_1);
                }
            }

            if (bestMove.toX != bestMove.solution.x || bestMove.toY != bestMove.solution.y)
            {
                Chip hintChip_2 = FieldAssistant.Instance.GetSlot(bestMove.toX, bestMove.toY).GetChip();

                if (hintChip_2)
                {
                    hintChip_2.Flashing(EventCount);
                    _hintedChips.Add(hintChip_2);
                }
            }
        }

        /// <summary>
        /// Stops every flashing hint chip and raises EventCount so the next 5-second check shows a
        /// fresh hint.
        /// </summary>
        internal void StopHintsAnim()
        {
            for (int i = 0, siz = _hintedChips.Count; i < siz; i++)
            {
                _hintedChips[i].StopFlashingAnim();
            }
            _hintedChips.Clear();
            EventCount += 1;
        }


        #region counting
        /// <summary>
        /// Turns bomb creation in TryGenerateBombs on or off.
        /// </summary>
        public void CanMatchingBombs(bool status)
        {
            canMatchBombs = status;
        }
        /// <summary>
        /// Callers pass a negative value to lower the counter when their work ends; the CanI… gates
        /// need it back at zero.
        /// </summary>
        public void Matching(int addValue = 1)
        {
            matching += addValue;
        }
        public void Animate(int addValue = 1)
        {
            animate += addValue;
        }
        public void Gravity(int addValue)
        {
            gravity += addValue;
        }
        #endregion

        /// <summary>
        /// A candidate swap of two neighbouring slots, built by FindMoves.
        /// </summary>
        public class Move
        {
            public int fromX;
            public int fromY;
            public int toX;
            public int toY;
            public Solution solution;
            /// <summary>
            /// Sum of the potencial of the solutions found at both slots after the swap; 0 when
            /// neither matches.
            /// </summary>
            public int potencial;
            public bool powerup;
        }

        /// <summary>
        /// A match found by MatchAnaliz, centred on slot x, y.
        /// </summary>
        public class Solution
        {
            public int count;
            public int potencial;
            public int id;
            public int x;
            public int y;
            /// <summary>
            /// v and h tell which way the match runs; ShowHint flashes a row when h is set and a
            /// column when v is set.
            /// </summary>
            public bool v;
            public bool h;
            /// <summary>
            /// Arm lengths from the centre: tV up, bV down, rH right, lH left. MatchSolution needs
            /// lH + rH or tV + bV above 1.
            /// </summary>
            public int tV;
            public int bV;
            public int rH;
            public int lH;

            /// <summary>
            /// Diagonal neighbours used by TryGenerateBombs; each counts only together with the two
            /// arms it sits between, such as diagTR with rH and tV.
            /// </summary>
            public int diagTL;
            public int diagTR;
            public int diagBL;
            public int diagBR;

            /// <summary>
            /// Board coordinates of the match's other chips; MatchSolution adds the centre chip
            /// itself.
            /// </summary>
            public List<Vector2Int> slots = new List<Vector2Int>();
        }

    }
}
