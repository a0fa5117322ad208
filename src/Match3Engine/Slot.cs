/*
 * A cell of the match-3 board. It holds at most one chip, owns substrates and walls through its
 * substrate root, links to its eight neighbours, and drives the selection and highlight sprites.
 * Input goes to the chip when one is present, and otherwise to the slot's own ability handlers,
 * which hand the slot to the visitor. Matches, explosions and clears hit grass first and then
 * forward to the chip. Frame stamps stop the same slot from being matched twice in one frame.
 * MatchAnaliz scans outward for runs of the same chip id and returns a Solution with arm lengths,
 * cells, diagonals and potential.
 */
using System;
using System.Collections.Generic;
using Core.InputModule.GameHandlers;
using DG.Tweening;
using Match3Engine.Core.Ability;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Игровое поле состоит из ячеек или Slot
    /// </summary>
    public class Slot : AbilityRoot, IGameInputHandler
    {
        public bool locked;

        /// <summary>
        /// While set, a SlotGenerator on this slot spawns no chip.
        /// </summary>
        public bool waitChip;

        public bool hasBirthPoint;

        /// <summary>
        /// Grid coordinates; they index field.chips and are passed to FieldAssistant.GetSlot to
        /// reach neighbours.
        /// </summary>
        public int x, y;

        public override int X => x;

        public override int Y => y;

        /// <summary>
        /// Neighbour links that Initialize fills from FieldAssistant; they are read through
        /// GetNearSlot and the Side indexer.
        /// </summary>
        [HideInInspector] public Slot topSlot, bottomSlot, leftSlot, rightSlot;
        [HideInInspector] public Slot topLeftSlot, topRightSlot, bottomLeftSlot, bottomRightSlot;

        [SerializeField] private SpriteRenderer _slotIllumination;

        [SerializeField] private SpriteRenderer _highLightSp;

        [SerializeField] private SubstrateRoot _substrateRoot;

        public Action OnChipRemoved;

        /// <summary>
        /// The chip parented to this slot; SetChip keeps this field, the chip's parentSlot and
        /// field.chips in step.
        /// </summary>
        Chip _chip;
        private SlotGravity _slotGravity;
        private Tween _selectionTweener;

        private void Awake()
        {
            _slotGravity = GetComponent<SlotGravity>();
            // Each slot joins allSlots on wake and leaves it on destroy, but only while a
            // FieldAssistant instance still exists.
            FieldAssistant.Instance.allSlots.Add(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.allSlots.Remove(this);
        }

        public Slot this[Side index] => GetNearSlot(index);

        /// <summary>
        /// Resolves and caches all eight neighbours. Slots that are created later are not seen
        /// until this runs again.
        /// </summary>
        public void Initialize()
        {
            foreach (Side side in Utils.allSides)
            {
                SetNearSlot(side, FieldAssistant.Instance.GetNearSlot(x, y, side));
            }
        }

        public Slot GetNearSlot(Side s)
        {
            switch (s)
            {
                case Side.Left: return leftSlot;
                case Side.Right: return rightSlot;
                case Side.Top: return topSlot;
                case Side.Bottom: return bottomSlot;
                case Side.TopLeft: return topLeftSlot;
                case Side.TopRight: return topRightSlot;
                case Side.BottomLeft: return bottomLeftSlot;
                case Side.BottomRight: return bottomRightSlot;
                default: return null;
            }
        }

        public void SetNearSlot(Side s, Slot slot)
        {
            switch (s)
            {
                // Any side outside the eight listed leaves every link unchanged.
                default:
                    return;
                case Side.Left:
                    leftSlot = slot;
                    break;
                case Side.Right:
                    rightSlot = slot;
                    break;
                case Side.Top:
                    topSlot = slot;
                    break;
                case Side.Bottom:
                    bottomSlot = slot;
                    break;
                case Side.TopLeft:
                    topLeftSlot = slot;
                    break;
                case Side.TopRight:
                    topRightSlot = slot;
                    break;
                case Side.BottomLeft:
                    bottomLeftSlot = slot;
                    break;
                case Side.BottomRight:
                    bottomRightSlot = slot;
                    break;
            }
        }

        public Chip GetChip()
        {
            return _chip;
        }

        /// <summary>
        /// Walks up the topSlot links, starting with the slot above, and returns the first chip
        /// found. This slot's own chip is never returned. Example: if the two slots above are empty
        /// and the third holds a chip, that chip is returned. Returns null when nothing is found.
        /// </summary>
        public Chip GetFirstTopChip()
        {
            Chip c = null;

            Slot slot = topSlot;

            if (slot)
            {
                c = slot.GetChip();

                while (!c)
                {

                    slot = slot.topSlot;

                    if (slot)
                    {
                        c = slot.GetChip();
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return c;
        }

        public T GetChip<T>() where T : Chip
        {
            return _chip as T;
        }

        /// <summary>
        /// Puts chip c into this slot and reparents it under this transform. If c came from another
        /// slot, that slot is emptied and its field.chips cell is set to -1. Passing null empties
        /// the slot. Every call increments SessionAssistant.changes.
        /// </summary>
        public void SetChip(Chip c)
        {
            // field.chips mirrors the chip id of each cell, with -1 meaning empty.
            FieldAssistant.Instance.field.chips[x, y] = c != null ? c.id : -1;

            // The old chip's back link is cleared first. If c is already this slot's chip, the
            // check below then finds no previous slot, so the slot does not empty itself.
            if (_chip)
                _chip.parentSlot = null;

            _chip = c;
            SessionAssistant.Instance.changes++;
            if (_chip)
            {
                _chip.transform.SetParent(transform);
                if (_chip.parentSlot)
                {
                    // SetChipEmpty only drops the reference. Calling SetChip(null) here would
                    // count a second change.
                    _chip.parentSlot.SetChipEmpty();
                    FieldAssistant.Instance.field.chips[_chip.parentSlot.x, _chip.parentSlot.y] = -1;
                }

                _chip.parentSlot = this;
            }
        }

        internal void SetChipEmpty()
        {
            _chip = null;
        }

        /// <summary>
        /// Frame numbers of the last direct match and the last near match on this slot.
        /// </summary>
        private int _lastMatchFrame;
        private int _lastMatchNearFrame;

        /// <summary>
        /// Grass is hit first, then the chip's OnMatch runs. A near match spreads to the four
        /// orthogonal neighbours only when near is set, the chip does not lock near matches, and
        /// OnMatch returns true. ignoreFrame allows a second run in the same frame.
        /// </summary>
        public void ProcessMatch(bool near = false, bool ignoreFrame = false)
        {
            if (!ignoreFrame && (Time.frameCount == _lastMatchFrame))
            {
                return;
            }

            _lastMatchFrame = Time.frameCount;

            TryDestroyGrass();

            if (_chip != null)
            {

                // The id is captured before OnMatch runs and is the one passed to the neighbours.
                int id = _chip.id;

                // match and near match
                bool matchNear = near && (!_chip.LockMatchNear);
                var res = _chip.OnMatch();

                if (matchNear)
                    matchNear = res;

                if (matchNear)
                    ProcessMatchNear(id);
            }


        }

        /// <summary>
        /// Only the four orthogonal neighbours are notified; diagonal slots are not.
        /// </summary>
        public void ProcessMatchNear(int nearId)
        {

            Slot s = FieldAssistant.Instance.GetSlot(x, y + 1);
            Slot s2 = FieldAssistant.Instance.GetSlot(x, y - 1);
            Slot s3 = FieldAssistant.Instance.GetSlot(x - 1, y);
            Slot s4 = FieldAssistant.Instance.GetSlot(x + 1, y);

            if (s != null) s.ProcessSlotMatchNear(nearId);
            if (s2 != null) s2.ProcessSlotMatchNear(nearId);
            if (s3 != null) s3.ProcessSlotMatchNear(nearId);
            if (s4 != null) s4.ProcessSlotMatchNear(nearId);
        }

        private void ProcessSlotMatchNear(int nearId)
        {

            // A slot matched directly this frame, or already near-matched this frame, ignores
            // further near matches. So a chip lying between two matched runs is hit only once.
            if (Time.frameCount == _lastMatchFrame || Time.frameCount == _lastMatchNearFrame)
            {
                return;
            }

            _lastMatchNearFrame = Time.frameCount;

            OnMatchNear(nearId);
        }

        /// <summary>
        /// A Broom on a slot with a Turtle ability crushes the turtle and returns true. Otherwise
        /// the result is true whenever the slot holds a chip, whatever its OnExplode returns, and
        /// false for an empty slot.
        /// </summary>
        public bool ProcessBooster(BoosterType booster)
        {
            if (GetAbility<Turtle>() && booster == BoosterType.Broom)
            {
                GetAbility<Turtle>().TryCrush(false);
                return true;
            }

            bool result = false;

            if (_chip != null)
            {

                if (_chip.OnExplode()) return true;

                result = true;
            }

            return result;
        }

        public void AddWall(Wall wall)
        {
            _substrateRoot.AddWall(wall);
        }

        public bool GetWall(Side s)
        {
            return (_substrateRoot.GetWall(s) != null);
        }

        public T GetSubstrate<T>() where T : Substrate
        {
            return _substrateRoot.GetSubstrate<T>();
        }

        public void AddSubstrate<T>(T substrate) where T : Substrate
        {
            _substrateRoot.AddSubstrate(substrate);
        }

        public void RemoveSubstrate<T>() where T : Substrate
        {
            _substrateRoot.RemoveSubstrate<T>();
        }

        public void TryDestroyGrass()
        {

            // GetFirstSlotAbility(true) checks the chip's abilities when there is a chip, and the
            // slot's own when it is empty. Any ability, Bottle or ColorBottle protects the grass.
            // Otherwise the grass takes one hit through its OnMatch.
            if (GetFirstSlotAbility(true) || GetChip<Bottle>() || GetChip<ColorBottle>())
            {
                return;
            }

            if (_substrateRoot.GetSubstrate<Grass>()) _substrateRoot.GetSubstrate<Grass>().OnMatch();
        }

        public bool GetShadow()
        {
            return _slotGravity && _slotGravity.shadow;
        }

        public SlotGravity GetSlotGravity()
        {
            return _slotGravity;
        }

        /// <summary>
        /// Returns false with no slot above, or when the slot above locks gravity. If the slot
        /// above is empty, returns true unless the first chip further up locks gravity; it is also
        /// true when no chip is found. If the slot above holds a chip, returns false when that chip
        /// locks gravity or that slot has a wall on its bottom side.
        /// </summary>
        public bool GetChipShadow()
        {
            Slot slot = topSlot;
            if (!slot)
            {
                return false;
            }

            if (slot.LockGravity)
            {
                return false;
            }

            if (!slot.GetChip())
            {
                Chip c = GetFirstTopChip();

                return !c || !c.LockGravity;
            }
            if (slot.GetChip().LockGravity || slot.GetWall(Side.Bottom))
            {
                return false;
            }

            return true;
        }

        public void ShowSelection()
        {
            ShowSelection(0, 0);
        }

        public void HideSelection()
        {
            HideSelection(0, 0);
        }

        /// <summary>
        /// A running selection tween is completed first, so a pending hide, whose OnComplete
        /// deactivates the sprite, finishes before the sprite is reactivated. Alpha is then reset
        /// to 0 at once and faded to 1.
        /// </summary>
        public void ShowSelection(float duration, float delay)
        {
            if (_selectionTweener != null)
            {
                _selectionTweener.Complete();
            }

            _slotIllumination.gameObject.SetActive(true);
            _slotIllumination.DOFade(0.0f, 0.0f);

            _selectionTweener = _slotIllumination.DOFade(1f, duration).SetDelay(delay);
        }

        /// <summary>
        /// Starts from full alpha, fades to 0, and deactivates the illumination object when the
        /// fade ends.
        /// </summary>
        public void HideSelection(float duration, float delay)
        {
            if (_selectionTweener != null)
            {
                _selectionTweener.Complete();
            }

            _slotIllumination.DOFade(1f, 0.0f);

            _selectionTweener = _slotIllumination.DOFade(0f, duration).SetDelay(delay).OnComplete(() =>
                _slotIllumination.gameObject.SetActive(false));
        }


        #region AbilityCode

        AbilityRoot _root;

        public override AbilityRoot GetRoot()
        {
            return _root;
        }

        public override void SetRoot(AbilityRoot root)
        {
            _root = root;
        }

        public Ability GetFirstSlotAbility(bool checkChip = false)
        {
            if (checkChip && _chip != null)
            {
                return _chip.GetFirstAbility();
            }

            return GetFirstAbility();
        }

        /// <summary>
        /// The slot always reports layer 20, and SetLayer has no effect.
        /// </summary>
        public override int GetLayer()
        {
            return 20;
        }

        public override void SetLayer(int layer)
        {

        }
        #endregion

        #region HandlerMethods
        public bool lockDoubleTap;

        /// <summary>
        /// A press goes to the chip only when its swap is unlocked; otherwise the slot handles it.
        /// Hint animations stop on every press.
        /// </summary>
        public void HandleDown(IHandlerVisitor visitor)
        {
            if (_chip != null && _chip.SwapUnlocked())
            {
                _chip.OnPressDown(visitor);
            }
            else
            {
                OnPressDown(visitor);
            }

            SessionAssistant.Instance.StopHintsAnim();
        }

        /// <summary>
        /// Press-up, click and swap go to any chip present, regardless of its swap lock.
        /// </summary>
        public void HandleUp(IHandlerVisitor visitor)
        {
            if (_chip != null)
            {
                _chip.OnPressUp(visitor);
            }
            else
            {
                OnPressUp(visitor);
            }
        }

        public void HandleClick(IHandlerVisitor visitor)
        {
            if (_chip != null)
            {
                _chip.OnClick(visitor);
            }
            else
            {
                // On an empty slot, grass gets the click first unless the slot has an ability. The
                // slot's own click handling still runs afterwards.
                if (_substrateRoot.GetSubstrate<Grass>() && !GetFirstSlotAbility(true))
                {
                    _substrateRoot.GetSubstrate<Grass>().OnClick(visitor);
                }
                OnClick(visitor);
            }

            SessionAssistant.Instance.StopHintsAnim();
        }

        public void HandleSwap(IHandlerVisitor visitor, Side side)
        {
            if (_chip != null)
            {
                _chip.OnSwap(visitor, side);
            }
            else
            {
                OnSwap(visitor, side);
            }
        }

        public void HandleMove(IHandlerVisitor visitor, Vector3 position, Side side) {}
        #endregion

        #region BaseMethods
        protected override void DoFocused()
        {
        }

        protected override void DoUnocused()
        {
        }

        protected override bool DoMatch()
        {
            return false;
        }

        /// <summary>
        /// Grass is hit once, and a second time if it survives, so a clear removes up to two
        /// levels. Example: level 3 drops to 1. Both hits pass through the same guard in
        /// TryDestroyGrass.
        /// </summary>
        protected override bool DoClear()
        {
            TryDestroyGrass();

            if (_substrateRoot.GetSubstrate<Grass>() && _substrateRoot.GetSubstrate<Grass>().level > 0) TryDestroyGrass();

            return false;
        }

        /// <summary>
        /// Hits grass, lets the chip's OnExplode decide the result (false for an empty slot), and
        /// flashes the highlight, fading it after 0.5 seconds.
        /// </summary>
        protected override bool DoExplode()
        {
            TryDestroyGrass();

            bool result;
            if (_chip != null)
            {
                result = _chip.OnExplode();
            }
            else
            {
                result = false;
            }

            OnHighlight(true);
            InvokeHelper.Invoke(() => OnHighlight(false), 0.5f);

            return result;
        }

        /// <summary>
        /// A near match affects the chip only when it is friable; an empty slot or a chip that is
        /// not friable gives false.
        /// </summary>
        protected override bool DoMatchNear(int nearId)
        {
            bool result;
            if (_chip != null)
            {
                if (_chip.friable)
                {
                    result = _chip.OnMatchNear(nearId);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Each Do* input handler passes this slot to the visitor, which decides what the press,
        /// click or swap means.
        /// </summary>
        protected override void DoPressDown(IHandlerVisitor visitor)
        {
            visitor.OnPressDown(this);
        }

        protected override void DoPressUp(IHandlerVisitor visitor)
        {
            visitor.OnPressUp(this);
        }

        protected override void DoClick(IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }

        protected override void DoSwap(IHandlerVisitor visitor, Side swapSide)
        {
            visitor.OnSwap(this, swapSide);
        }

        protected override void DoMove(IHandlerVisitor visitor, Vector3 position, Side side) {}
        #endregion

        #region Analiz

        /// <summary>
        /// Scans right, left, up and down from this slot. Each scan stops at a missing or
        /// match-locked slot, or at a chip that is absent, has another id or is not matchable. Arm
        /// lengths go to rH, lH, tV and bV, cells go to sol.slots, and chip potentials are summed
        /// per axis into h and v. Returns null when this chip cannot match or no shape forms.
        /// </summary>
        public SessionAssistant.Solution MatchAnaliz()
        {
            if (!_chip || !_chip.IsMatchable())
            {
                return null;
            }

            // !this is Unity's check for a destroyed object; the slot itself must also be
            // match-unlocked.
            if (!this || !this.MatchUnlocked())
                return null;

            int v = 0, h = 0, cX = x, cY = y;

            int width = FieldAssistant.Instance.field.width;
            int height = FieldAssistant.Instance.field.height;

            Slot slot;
            Chip chip;
            var sol = new SessionAssistant.Solution();

            for (cX = x + 1; cX < width; cX++)
            {
                slot = FieldAssistant.Instance.GetSlot(cX, y);

                if (!slot || !slot.MatchUnlocked())
                {
                    break;
                }

                chip = slot.GetChip();
                if (!chip || chip.id != _chip.id || !chip.IsMatchable())
                {
                    break;
                }

                h += chip.GetPotencial();
                sol.slots.Add(new Vector2Int(slot.x, slot.y));

                sol.rH++;
            }

            for (cX = x - 1; cX >= 0; cX--)
            {
                slot = FieldAssistant.Instance.GetSlot(cX, y);

                if (!slot || !slot.MatchUnlocked())
                {
                    break;
                }

                chip = slot.GetChip();

                if (!chip || chip.id != _chip.id || !chip.IsMatchable())
                {
                    break;
                }

                h += chip.GetPotencial();
                sol.slots.Add(new Vector2Int(slot.x, slot.y));

                sol.lH++;
            }

            for (cY = y + 1; cY < height; cY++)
            {
                slot = FieldAssistant.Instance.GetSlot(x, cY);

                if (!slot || !slot.MatchUnlocked())
                {
                    break;
                }

                chip = slot.GetChip();

                if (!chip || chip.id != _chip.id || !chip.IsMatchable())
                {
                    break;
                }

                v += chip.GetPotencial();
                sol.slots.Add(new Vector2Int(slot.x, slot.y));

                sol.tV++;
            }

            for (cY = y - 1; cY >= 0; cY--)
            {
                slot = FieldAssistant.Instance.GetSlot(x, cY);

                if (!slot || !slot.MatchUnlocked())
                {
                    break;
                }

                chip = slot.GetChip();
                if (!chip || chip.id != _chip.id || !chip.IsMatchable())
                {
                    break;
                }

                v += chip.GetPotencial();
                sol.slots.Add(new Vector2Int(slot.x, slot.y));

                sol.bV++;
            }

            // An axis forms a line when its two arms sum to at least 2, making three in a row with
            // this chip. Example: one match to the right and one to the left gives h true; one to
            // the right and one above gives neither.
            sol.h = sol.rH + sol.lH > 1;
            sol.v = sol.tV + sol.bV > 1;

            // Diagonals are tried only when two or three orthogonal cells matched.
            if (sol.slots.Count > 1 && sol.slots.Count < 4)
            {
                CheckDiagonals(sol);
            }

            // A result also comes from more than two collected cells without a line. Example: one
            // match right, one below and the bottom-right diagonal form a 2x2 block.
            if (sol.h || sol.v || sol.slots.Count > 2)
            {

                sol.x = x;
                sol.y = y;
                sol.count = 1;
                // count is this chip plus every arm on an axis that formed a line. Short arms and
                // diagonal cells are left out. Example: rH 2, lH 0, tV 1, bV 0 gives count 3.
                sol.count += !sol.v ? 0 : sol.tV + sol.bV;
                sol.count += !sol.h ? 0 : sol.rH + sol.lH;
                sol.id = _chip.id;

                if (sol.v)
                {
                    sol.potencial += v;
                }

                if (sol.h)
                {
                    sol.potencial += h;
                }

                // Arm potentials count only for axes that formed a line. Diagonal additions are
                // already in sol.potencial from CheckDiagonals.
                sol.potencial += _chip.GetPotencial();

                return sol;
            }
            return null;
        }

        /// <summary>
        /// A corner cell counts when the two arms meeting at it are 1 and 1, 2 and 1, or 1 and 2
        /// long, and it holds a matchable chip of this id in a match-unlocked slot. Each hit
        /// records the cell, increments that diagonal counter, and adds this slot's chip potential,
        /// not the diagonal chip's. Example: lH 2 and bV 1 test the bottom-left cell.
        /// </summary>
        private void CheckDiagonals(SessionAssistant.Solution sol)
        {
            SessionAssistant.Solution s = sol;
            Slot slot = FieldAssistant.Instance.GetSlot(x - 1, y - 1);
            Chip chip;

            if (slot && slot.MatchUnlocked())
            {
                if (
                    (s.lH == s.bV && s.lH == 1) ||
                    (s.lH == 2 && s.bV == 1) ||
                    (s.bV == 2 && s.lH == 1)
                )
                {
                    chip = slot.GetChip();
                    if (chip && chip.id == _chip.id && chip.IsMatchable())
                    {
                        sol.slots.Add(new Vector2Int(slot.x, slot.y));
                        sol.diagBL++;
                        sol.potencial += _chip.GetPotencial();
                    }
                }
            }

            slot = FieldAssistant.Instance.GetSlot(x + 1, y - 1);
            if (slot && slot.MatchUnlocked())
            {
                if (
                    (s.rH == s.bV && s.rH == 1) ||
                    (s.rH == 2 && s.bV == 1) ||
                    (s.bV == 2 && s.rH == 1)
                )
                {
                    chip = slot.GetChip();
                    if (chip && chip.id == _chip.id && chip.IsMatchable())
                    {
                        sol.slots.Add(new Vector2Int(slot.x, slot.y));
                        sol.diagBR++;
                        sol.potencial += _chip.GetPotencial();
                    }
                }
            }

            slot = FieldAssistant.Instance.GetSlot(x - 1, y + 1);
            if (slot && slot.MatchUnlocked())
            {
                if (
                    (s.lH == s.tV && s.lH == 1) ||
                    (s.lH == 2 && s.tV == 1) ||
                    (s.tV == 2 && s.lH == 1)
                )
                {
                    chip = slot.GetChip();
                    if (chip && chip.id == _chip.id && chip.IsMatchable())
                    {
                        sol.slots.Add(new Vector2Int(slot.x, slot.y));
                        sol.diagTL++;
                        sol.potencial += _chip.GetPotencial();
                    }
                }
            }

            slot = FieldAssistant.Instance.GetSlot(x + 1, y + 1);
            if (slot && slot.MatchUnlocked())
            {
                if (
                    (s.rH == s.tV && s.rH == 1) ||
                    (s.rH == 2 && s.tV == 1) ||
                    (s.tV == 2 && s.rH == 1)
                )
                {
                    chip = slot.GetChip();
                    if (chip && chip.id == _chip.id && chip.IsMatchable())
                    {
                        sol.slots.Add(new Vector2Int(slot.x, slot.y));
                        sol.diagTR++;
                        sol.potencial += _chip.GetPotencial();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// When on, fades the highlight to 0.7 alpha in 0.05 s; when off, fades it to 0 over 0.2 s
        /// after a 0.1 s delay.
        /// </summary>
        public override void DoHighlight(bool status)
        {
            if (!status)
            {
                _highLightSp.DOFade(0.0f, 0.2f).SetDelay(0.1f);
            }
            else
            {
                _highLightSp.DOFade(0.7f, 0.05f);
            }
        }
    }
}
