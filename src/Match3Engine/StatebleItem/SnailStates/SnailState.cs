/*
 * Implements the snail's behaviour as IState<Snail> objects that the Snail switches between
 * through ChangeState. Each state gets FinishMove once per move and ProcessExplodeIn when hit, and
 * ProcessBooster simply forwards to the hit handler. The main cycle is Dummy, Idle, Moving,
 * Locking and back to Idle. A hit or a blocked move leads to Hiding and then Sleeping, and
 * Sleeping either removes the snail on a hit or wakes it through Showing back into Idle. The
 * static Snail.slotsWithSnails set is shared by the states and records occupied slots, so no snail
 * moves onto a slot another snail holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine.StatebleItem.SnailStates
{
    /// <summary>
    /// Counts down resting moves, then switches to LockingState; any hit goes straight to hiding.
    /// Example: with restingMoves 2, the second FinishMove makes the switch.
    /// </summary>
    public class AfterIdleRest : IState<Snail>
    {
        private int _restingMoves;

        public AfterIdleRest(int restingMoves)
        {
            _restingMoves = restingMoves;
        }

        public void FinishMove(Snail context)
        {
            _restingMoves--;
            if (_restingMoves <= 0)
            {
                context.ChangeState(new LockingState(context.afterLockingDelay));
            }
        }

        public void OnActivate(Snail context)
        {
        }

        public void OnDeactivate(Snail context)
        {
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        public bool ProcessExplodeIn(Snail context)
        {
            context.ChangeState(new HidingState());
            return true;
        }
    }

    /// <summary>
    /// Same countdown as AfterIdleRest, but when it runs out the snail goes to MovingState.
    /// </summary>
    public class AfterLockingRest : IState<Snail>
    {
        private int _restingMoves;

        public AfterLockingRest(int restingMoves)
        {
            _restingMoves = restingMoves;
        }

        public void FinishMove(Snail context)
        {
            _restingMoves--;
            if (_restingMoves <= 0)
            {
                context.ChangeState(new MovingState(context.afterMovingDelay));
            }
        }

        public void OnActivate(Snail context)
        {
        }

        public void OnDeactivate(Snail context)
        {
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        public bool ProcessExplodeIn(Snail context)
        {
            context.ChangeState(new HidingState());
            return true;
        }
    }

    /// <summary>
    /// Same countdown, but when it runs out the snail goes to HidingState.
    /// </summary>
    public class AfterMovingRest : IState<Snail>
    {
        private int _restingMoves;

        public AfterMovingRest(int restingMoves)
        {
            _restingMoves = restingMoves;
        }

        public void FinishMove(Snail context)
        {
            _restingMoves--;
            if (_restingMoves <= 0)
            {
                context.ChangeState(new HidingState());
            }
        }

        public void OnActivate(Snail context)
        {
        }

        public void OnDeactivate(Snail context)
        {
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        public bool ProcessExplodeIn(Snail context)
        {
            context.ChangeState(new HidingState());
            return true;
        }
    }

    /// <summary>
    /// The starting state. Its constructor registers the snail's slot in slotsWithSnails, and the
    /// first FinishMove leads to IdleState, or to HidingState if a hit came first.
    /// </summary>
    public sealed class DummyState : IState<Snail>
    {
        private bool _explode;

        public DummyState(Snail context)
        {
            var slot = context.GetSlot();
            Snail.slotsWithSnails.Add(slot);
            _explode = false;
        }

        public void FinishMove(Snail context)
        {
            if (_explode)
            {
                context.ChangeState(new HidingState());
            }
            else
            {
                context.ChangeState(new IdleState(context.afterIdleDelay));
            }
        }

        public void OnActivate(Snail context)
        {
        }

        public void OnDeactivate(Snail context)
        {
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        public bool ProcessExplodeIn(Snail context)
        {
            // The flag is set before FinishMove so that the immediate transition goes to hiding.
            _explode = true;
            FinishMove(context);
            return true;
        }
    }

    /// <summary>
    /// Plays the hide animation once on activation, then moves to SleepingState. FinishMove calls
    /// that arrive during the animation are ignored, and hits are absorbed with no effect.
    /// </summary>
    public sealed class HidingState : IState<Snail>
    {
        private bool _hide;
        private bool _animating;
        private bool _explode;

        private Coroutine _localCoroutine;

        public HidingState()
        {
            _hide = false;
            _animating = false;
        }

        public void OnActivate(Snail context)
        {
            if (!_hide)
            {
                _hide = true;
                _localCoroutine = context.StartCoroutine(DoHidingAnimate(context));
            }
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
            {
                context.StopCoroutine(_localCoroutine);
            }
        }

        public void FinishMove(Snail context)
        {
            if (_animating)
            {
                return;
            }
            // context.sleepMoves sets how many later moves the snail stays asleep.
            context.ChangeState(new SleepingState(context.sleepMoves));
        }

        public bool ProcessExplodeIn(Snail context)
        {
            return true;
        }

        private IEnumerator DoHidingAnimate(Snail context)
        {
            _animating = true;
            // The value returned by PlaySnailAnimation is used as the wait in seconds, with 0.1 s
            // added.
            yield return new WaitForSeconds(context.PlaySnailAnimation("SnailHide") + 0.1f);
            _animating = false;
            FinishMove(context);
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }
    }

    public class IdleState : IState<Snail>
    {
        private int _afterIdleDeley;
        private bool _explode;

        private Coroutine _localCoroutine;

        public IdleState(int afterIdleDeley)
        {
            _afterIdleDeley = afterIdleDeley;
        }

        public void OnActivate(Snail context)
        {
            _localCoroutine = context.StartCoroutine(PlayIdleAnimation(context));
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
            {
                context.StopCoroutine(_localCoroutine);
            }
        }

        /// <summary>
        /// With afterIdleDeley N, the snail idles for N more moves. Example: with N=1, the first
        /// call drops it to 0 and the second switches to MovingState.
        /// </summary>
        public void FinishMove(Snail context)
        {
            if (_explode)
            {
                context.ChangeState(new HidingState());
            }
            else if (_afterIdleDeley <= 0)
            {
                context.ChangeState(new MovingState(context.afterMovingDelay));
            }
            else
            {
                _afterIdleDeley--;
            }
        }

        public bool ProcessExplodeIn(Snail context)
        {
            _explode = true;
            FinishMove(context);
            return true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        /// <summary>
        /// Only plays the idle clip and waits out its length; it changes no state.
        /// </summary>
        private IEnumerator PlayIdleAnimation(Snail context)
        {
            yield return new WaitForSeconds(context.PlaySnailAnimation("SnailIdle"));
        }
    }

    public class LockingState : IState<Snail>
    {
        private int _afterLockingDelay;
        private bool _explode;

        private Coroutine _localCoroutine;

        public LockingState(int afterLockingDelay)
        {
            _afterLockingDelay = afterLockingDelay;
        }

        public void OnActivate(Snail context)
        {
            _localCoroutine = context.StartCoroutine(DoLockingAnimation(context));
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
            {
                context.StopCoroutine(_localCoroutine);
            }
        }

        /// <summary>
        /// A hit only sets a flag, and the switch to hiding comes on the next FinishMove. With a
        /// delay of 0, the FinishMove made at the end of the tremor animation already moves the
        /// snail to IdleState.
        /// </summary>
        public void FinishMove(Snail context)
        {
            if (_explode)
            {
                context.ChangeState(new HidingState());
            }
            else if (_afterLockingDelay > 0)
            {
                _afterLockingDelay--;
            }
            else
            {
                context.ChangeState(new IdleState(context.afterIdleDelay));
            }
        }

        public bool ProcessExplodeIn(Snail context)
        {
            return _explode = true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        private IEnumerator DoLockingAnimation(Snail context)
        {
            SlotGravity.Reshading();
            yield return new WaitForSeconds(context.PlaySnailAnimation("SnailTremor") + 0.1f);
            FinishMove(context);
        }
    }

    /// <summary>
    /// Moves the snail to a random qualifying neighbour. If there is none, _cantMove sends it to
    /// hiding on the next FinishMove, and a hit does the same.
    /// </summary>
    public class MovingState : IState<Snail>
    {
        private List<Slot> _targets;
        private bool _explode;
        private bool _cantMove;
        private int _afterMovingDeley;

        private Coroutine _localCoroutine;

        public MovingState(int afterMovingDeley)
        {
            _targets = new List<Slot>();
            _explode = false;
            _cantMove = false;
            _afterMovingDeley = afterMovingDeley;
        }

        public void OnActivate(Snail context)
        {
            _localCoroutine = context.StartCoroutine(DoMovingAnimation(context));
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
            {
                context.StopCoroutine(_localCoroutine);
            }
        }

        public void FinishMove(Snail context)
        {
            if (_explode)
            {
                context.ChangeState(new HidingState());
            }
            else if (_cantMove)
            {
                context.ChangeState(new HidingState());
            }
            else if (_afterMovingDeley <= 0)
            {
                context.ChangeState(new LockingState(context.afterLockingDelay));
            }
            else
            {
                _afterMovingDeley--;
            }
        }

        public bool ProcessExplodeIn(Snail context)
        {
            return _explode = true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        private Slot GetTargetSlot(Slot currentSlot)
        {
            SetAroundSlots(currentSlot, ref _targets);
            if (0 < _targets.Count)
            {
                // The integer overload of Random.Range excludes the upper bound, so the index is
                // always valid and each neighbour is equally likely.
                var randomIndex = Random.Range(0, _targets.Count);
                return _targets[randomIndex];
            }

            return null;
        }

        private void SetAroundSlots(Slot currentSlot, ref List<Slot> slots)
        {
            slots.Clear();

            if (TargetSlot(currentSlot.leftSlot))
            {
                slots.Add(currentSlot.leftSlot);
            }

            if (TargetSlot(currentSlot.topSlot))
            {
                slots.Add(currentSlot.topSlot);
            }

            if (TargetSlot(currentSlot.rightSlot))
            {
                slots.Add(currentSlot.rightSlot);
            }

            if (TargetSlot(currentSlot.bottomSlot))
            {
                slots.Add(currentSlot.bottomSlot);
            }
        }

        /// <summary>
        /// A neighbour qualifies only if it holds a chip of a listed type or with any powerup, and
        /// any ice on it has power below 4. It must also carry no yogurt, block or soil ability,
        /// have no transporter substrate, and not already be claimed by a snail.
        /// </summary>
        private bool TargetSlot(Slot slot)
        {
            Chip chip = null;
            return slot != null
                && (chip = slot.GetChip()) != null
                && (chip is Berry || chip is BerryWithStar || chip is Nut || chip is Shovel || chip.powerup != Chip.PowerupType.None)
                && (!chip.GetAbility<Ice>() || chip.GetAbility<Ice>().power < 4)
                && (!chip.GetAbility<Yogurt>() && !chip.GetAbility<Block>() && !chip.GetAbility<Soil>() && !slot.GetSubstrate<Transporter>())
                && !Snail.slotsWithSnails.Contains(slot);
        }

        private IEnumerator DoMovingAnimation(Snail context)
        {
            // Waits until the session allows it, then raises the matching counter for the whole
            // move. The Matching(-1) at the end releases it on both branches.
            while (!SessionAssistant.Instance.CanIWait())
                yield return 0;

            SessionAssistant.Instance.Matching();

            var currentSlot = context.GetSlot();
            var targetSlot = GetTargetSlot(currentSlot);
            if (targetSlot != null && targetSlot.GetChip() != null)
            {
                SessionAssistant.Instance.Animate();
                // The target is claimed in slotsWithSnails before the animation starts, so other
                // snails skip it at once.
                Snail.slotsWithSnails.Remove(currentSlot);
                Snail.slotsWithSnails.Add(targetSlot);
                context.PlaySnailAnimation("SnailMove");
                var oldPosition = context.transform.position;
                // Moves the snail ability from the old chip to the target chip. The locker is set
                // before the move unless the target is iced, in which case it is set after
                // arrival.
                currentSlot.GetChip().RemoveAbility<Snail>(context);
                var isIceExist = targetSlot.GetChip().GetAbility<Ice>() != null;
                if (!isIceExist) context.SetLocker(targetSlot);
                targetSlot.GetChip().AddAbility<Snail>(context, true);
                // Restores the world position after reattaching, so the snail glides from where it
                // was instead of jumping.
                context.transform.position = oldPosition;
                yield return MoveTo(context.transform, context.GetSlot().transform.position, context.movingSpeed);
                context.StopAnimation();
                if (isIceExist) context.SetLocker(targetSlot);
                SlotGravity.Reshading();

                context.PlaySnailAnimation("SnailIdle");
                // This call counts the move itself, either lowering the after-moving delay or
                // switching to LockingState.
                FinishMove(context);
                SessionAssistant.Instance.Animate(-1);
            }
            else
            {
                _cantMove = true;
            }

            SessionAssistant.Instance.Matching(-1);
        }

        private IEnumerator MoveTo(Transform snail, Vector3 position, float speed)
        {
            // Moves at speed units per second. If the field camera moves, the snail snaps to the
            // target and stops.
            while (snail.position != position)
            {
                if (FieldCamera.Instance.IsFieldMoving())
                {
                    snail.position = position;

                    yield break;
                }
                snail.position = Vector3.MoveTowards(snail.position, position, speed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Plays the unhide animation once, then goes to IdleState. A hit at any point sends the snail
    /// to hiding on the next FinishMove, including the one made when the animation ends.
    /// </summary>
    public class ShowingState : IState<Snail>
    {
        private bool _show;
        private bool _animation;
        private bool _explode;

        private Coroutine _localCoroutine;

        public ShowingState()
        {
            _show = false;
            _explode = false;
        }

        public void OnActivate(Snail context)
        {
            if (!_show)
            {
                _show = true;
                _localCoroutine = context.StartCoroutine(DoShowingAnimation(context));
            }
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
            {
                context.StopCoroutine(_localCoroutine);
            }
        }

        public void FinishMove(Snail context)
        {
            if (_explode)
            {
                context.ChangeState(new HidingState());
            }
            else if (!_animation)
            {
                context.ChangeState(new IdleState(context.afterIdleDelay));
            }
        }

        public bool ProcessExplodeIn(Snail context)
        {
            return _explode = true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        private IEnumerator DoShowingAnimation(Snail context)
        {
            _animation = true;
            yield return new WaitForSeconds(context.PlaySnailAnimation("SnailUnhide") + 0.1f);
            context.PlaySnailAnimation("SnailIdle");
            _animation = false;
            FinishMove(context);
        }
    }

    /// <summary>
    /// Counts down sleepMoves. After that, each FinishMove looks for a free neighbour and wakes the
    /// snail through ShowingState only when one exists. A hit while sleeping removes the snail for
    /// good: its slot is released before the snail is collected, detached from its root chip and
    /// destroyed.
    /// </summary>
    public class SleepingState : IState<Snail>
    {
        private int _sleepingMoves;
        private bool _explode;

        public SleepingState(int sleepMoves)
        {
            _sleepingMoves = sleepMoves;
            _explode = false;
        }

        public void OnActivate(Snail context)
        {
        }

        public void OnDeactivate(Snail context)
        {
        }

        public void FinishMove(Snail context)
        {
            if (_explode)
            {
                var slot = context.GetSlot();
                Snail.slotsWithSnails.Remove(slot);
                SlotGravity.Reshading();
                context.CollectSnail();
                context.GetRoot().RemoveAbility<Snail>(context);
                Object.Destroy(context.gameObject);
            }
            else if (_sleepingMoves > 0)
            {
                _sleepingMoves--;
            }
            else if(CanMove(context))
            {
                context.ChangeState(new ShowingState());
            }
        }

        private bool CanMove(Snail context)
        {
            var currentSlot = context.GetSlot();

            if (TargetSlot(currentSlot.leftSlot))
            {
                return true;
            }
            if (TargetSlot(currentSlot.topSlot))
            {
                return true;
            }
            if (TargetSlot(currentSlot.rightSlot))
            {
                return true;
            }
            if (TargetSlot(currentSlot.bottomSlot))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same test as MovingState.TargetSlot, except that soil is not checked here, so a
        /// soil-covered neighbour can wake the snail.
        /// </summary>
        private bool TargetSlot(Slot slot)
        {
            Chip chip = null;
            return slot != null
                && (chip = slot.GetChip()) != null
                && (chip is Berry || chip is BerryWithStar || chip is Nut || chip is Shovel || chip.powerup != Chip.PowerupType.None)
                && (!chip.GetAbility<Ice>() || chip.GetAbility<Ice>().power < 4)
                && (!chip.GetAbility<Yogurt>() && !chip.GetAbility<Block>() && !slot.GetSubstrate<Transporter>())
                && !Snail.slotsWithSnails.Contains(slot);
        }

        public bool ProcessExplodeIn(Snail context)
        {
            _explode = true;
            FinishMove(context);
            return true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }
    }
}
