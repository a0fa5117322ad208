/*
 * Runs chip swaps on the match-3 board, along with several board animations. SwapChipTo checks
 * session state, walls and locks, then either plays a refusal animation or passes the swap to one
 * of two SwapChipsHandler overloads. Each overload starts a coroutine that moves the chips,
 * reassigns slots, checks for matches, reverts the swap when nothing matches, and then triggers
 * any powerups. While a swap runs, the swaping flag and SessionAssistant's Animate counter stay
 * raised, and every exit path of both swap coroutines lowers them again. The remaining methods
 * build DOTween fly sequences for collected elements and rainbow projectiles, apply radial
 * impulses to chips, and collapse a group of chips into a newly created bomb.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Match3Engine
{
    public class AnimationAssistant : MonoSingleton<AnimationAssistant>
    {
        /// <summary>
        /// Optional veto that only the two-chip handler consults; returning false cancels the swap
        /// silently, with no callback.
        /// </summary>
        public Func<Chip, Chip, bool> SwapChecker;
        /// <summary>
        /// Blocks a second swap while one is running. The two-chip handler sets it before starting
        /// its coroutine, while SwapOneItemRoutine sets it itself. Each routine clears it on every
        /// exit.
        /// </summary>
        bool swaping = false;
        /// <summary>
        /// When true, a swap that forms no match is kept instead of reverted, powerup mixing is
        /// skipped, and Rainbow/Bomb activation is replaced by only resolving the bombs' own match
        /// solutions.
        /// </summary>
        public bool forceSwap = false;
        /// <summary>
        /// Seconds for a chip to travel one full slot-to-slot distance; it also normalises the lerp
        /// progress in both swap routines.
        /// </summary>
        public float swapDuration = 0.15f;
        public AnimationCurve collectChipFlyCurve;
        public AnimationCurve rainbowXFlyCurve;
        public AnimationCurve rainbowYFlyCurve;

        /// <summary>
        /// The checks run in order: session not playing or a match in progress, a wall on that
        /// side, the chip or its slot locked, then a missing or locked neighbour slot. The first
        /// three kinds of failure call onFailAction, directly or through the fake-swap animation. A
        /// rejection inside a SwapChipsHandler overload calls neither callback.
        /// </summary>
        public void SwapChipTo(Chip swappedChip, Side swapSide, UnityAction onSuccessAction = null,
            UnityAction onFailAction = null)
        {
            if (!SessionAssistant.Instance.isPlaying ||
                SessionAssistant.Instance.matching > 0)
            {
                EventHelper.SafeCall(onFailAction);
                return;
            }

            // A wall between the slot and its neighbour on swapSide turns the move into a refusal
            // wiggle.
            if (swappedChip.parentSlot.GetWall(swapSide))
            {
                FakeSwapHandler(swappedChip, swapSide, onFailAction);
                return;
            }

            if (!swappedChip.SwapUnlocked() || !swappedChip.parentSlot.SwapUnlocked())
            {
                FakeSwapHandler(swappedChip, swapSide, onFailAction);
                return;
            }

            // The slot indexer yields the neighbour on swapSide; a null or destroyed result fails
            // the check below.
            var targetSlot = swappedChip.parentSlot[swapSide];
            if (!targetSlot || !targetSlot.SwapUnlocked())
            {
                FakeSwapHandler(swappedChip, swapSide, onFailAction);
                return;
            }

            var targetChip = targetSlot.GetChip();
            if (targetChip)
            {
                // The target chip's animation is stopped and reset before its lock is tested and
                // before it can be moved.
                targetChip.StopAnimAndReset();
                if (targetChip.SwapUnlocked())
                {
                    SwapChipsHandler(swappedChip, targetChip, swapSide, onSuccessAction);
                }
                else
                {
                    FakeSwapHandler(swappedChip, swapSide, onFailAction);
                }
            }
            else
            {
                // An empty neighbour slot takes the one-chip path, which moves the chip into the
                // slot without an exchange.
                SwapChipsHandler(swappedChip, targetSlot, swapSide, onSuccessAction);
            }
        }

        /// <summary>
        /// Each guard returns silently. Both chips must exist, be idle, not be collapsing or
        /// destroying, pass SwapChecker, be unlocked, sit in unlocked slots that are not waiting,
        /// and rest exactly on their slot positions. Chips that are still falling or settling are
        /// therefore refused.
        /// </summary>
        void SwapChipsHandler(Chip swappedChip, Chip targetChip, Side swapSide, UnityAction callback)
        {
            if (swaping)
                return;
            
            if (!swappedChip || !targetChip)
                return;

            if (swappedChip.move || targetChip.move)
                return;

            if (swappedChip.collapseToPowerup || targetChip.collapseToPowerup)
                return;

            if (SessionAssistant.Instance.matching > 0)
                return;

            if (SwapChecker != null)
            {
                if (!SwapChecker(swappedChip, targetChip))
                    return;
            }

            if (swappedChip.LockSwap || targetChip.LockSwap)
                return;

            if (swappedChip.parentSlot.locked || targetChip.parentSlot.locked)
                return;

            if (swappedChip.parentSlot.waitChip || targetChip.parentSlot.waitChip)
                return;

            if (swappedChip.collapseToPowerup || targetChip.collapseToPowerup
                                               || swappedChip.destroing || targetChip.destroing)
                return;

            if (swappedChip.transform.position != swappedChip.parentSlot.transform.position ||
                targetChip.transform.position != targetChip.parentSlot.transform.position)
                return;

            // Raised here rather than in the coroutine, so a second call in the same frame is
            // already rejected; SwapTwoItemRoutine lowers both on each exit.
            swaping = true;
            SessionAssistant.Instance.Animate(1);

            StartCoroutine(SwapTwoItemRoutine(swappedChip, targetChip, swapSide, callback));
        }

        /// <summary>
        /// Uses fewer guards than the two-chip overload. It does not consult SwapChecker or compare
        /// positions, and it asks FieldAssistant whether the target slot is locked. The swaping
        /// flag and Animate counter are raised inside SwapOneItemRoutine.
        /// </summary>
        void SwapChipsHandler(Chip swappedChip, Slot targetSlot, Side swapSide, UnityAction callback)
        {
            if (swaping)
                return;
            
            if (!swappedChip || !targetSlot)
                return;

            if (swappedChip.move || swappedChip.LockSwap)
                return;

            if (swappedChip.collapseToPowerup || targetSlot.waitChip)
                return;

            if (SessionAssistant.Instance.matching > 0)
                return;

            if (swappedChip.parentSlot.locked || FieldAssistant.Instance.IsSlotLocked(targetSlot, false))
                return;

            StartCoroutine(SwapOneItemRoutine(swappedChip, targetSlot, swapSide, callback));
        }

        /// <summary>
        /// GetFakeSwapAnimation also plays the "CantMove" sound, so the refusal is heard as well as
        /// seen before the callback runs.
        /// </summary>
        void FakeSwapHandler(Chip swappedChip, Side swapSide, UnityAction callback)
        {
            var animName = GetFakeSwapAnimation(swapSide);
            swappedChip.PlayAnimation(animName, false);
            EventHelper.SafeCall(callback);
        }

        /// <summary>
        /// Instant exchange used by board shuffling, with no animation, match check or move cost.
        /// Both slots are read before either SetChip call, so each chip goes to the other's
        /// original slot. Fresh movement IDs are assigned and both chips are flagged as shuffled.
        /// </summary>
        public void SwapTwoItemNowForShuffle(Chip a, Chip b)
        {
            if (!a || !b || a == b)
                return;

            a.movementID = SessionAssistant.Instance.GetMovementID();
            b.movementID = SessionAssistant.Instance.GetMovementID();

            a.shuffled = true;
            b.shuffled = true;

            var slotA = a.parentSlot;
            var slotB = b.parentSlot;

            slotB.SetChip(a);
            slotA.SetChip(b);
        }

        /// <summary>
        /// Shuffle counterpart for moving one chip into a slot, again with a fresh movement ID and
        /// the shuffled flag.
        /// </summary>
        public void MoveItemNowForShuffle(Chip a, Slot slot)
        {
            if (!a || !slot)
                return;

            a.movementID = SessionAssistant.Instance.GetMovementID();
            a.shuffled = true;
            slot.SetChip(a);
        }

        IEnumerator SwapTwoItemRoutine(Chip a, Chip b, Side side, UnityAction callback)
        {
            var slotA = a.parentSlot;
            var slotB = b.parentSlot;

            var posA = a.transform.position;
            var posB = b.transform.position;
            var posSlotA = slotA.transform.position;
            var posSlotB = slotB.transform.position;

            // Starts progress at the fraction of the path already covered, scaled to swapDuration.
            // For example, with a chip 0.2 units from its slot, slots 1 unit apart and duration
            // 0.15, progress is 0.03, so the lerp begins at 20%. The handler's position guard
            // normally makes this zero.
            float progress = Vector3.Distance(posA, posSlotA) * swapDuration / Vector3.Distance(posSlotA, posSlotB);

            var swapAnimation = GetSwapAnimation(side);
            var swapAnimation_oposite = GetSwapAnimation(Utils.MirrorSide(side));
            // Marking both slots as waiting makes other swaps refuse them until the animation and
            // match check are done.
            slotA.waitChip = slotB.waitChip = true;
            a.PlayAnimation(swapAnimation, false);
            b.PlayAnimation(swapAnimation_oposite, false);
            ShowSwapEffect(posSlotA, side);
            // Slots are reassigned before the chips travel, so the logical board already holds the
            // swapped layout during the animation and the match analysis.
            slotA.SetChip(b);
            slotB.SetChip(a);

            // Interpolates both chips toward each other's slot once per frame; progress can end
            // slightly above swapDuration, and the revert loop starts from that value.
            while (progress < swapDuration)
            {
                a.transform.position = Vector3.Lerp(posA, posSlotB, progress / swapDuration);
                b.transform.position = Vector3.Lerp(posB, posSlotA, progress / swapDuration);
                progress += Time.deltaTime;
                yield return 0;
            }

            // Under forceSwap, powerup mixing is skipped. When MixPowerups succeeds, the routine
            // costs exactly one move, releases the slots, flag and Animate counter, and ends
            // without the match check.
            var powerupMix = !forceSwap && BoostManager.Instance.CanMixPowerups(a, b);
            a.movementID = SessionAssistant.Instance.GetMovementID();
            b.movementID = SessionAssistant.Instance.GetMovementID();

            if (powerupMix && BoostManager.Instance.MixPowerups(a, b))
            {
                swaping = false;
                slotA.waitChip = slotB.waitChip = false;
                SessionAssistant.Instance.MovesCount--;
                SessionAssistant.Instance.Animate(-1);
                yield break;
            }

            // move starts at 1 and drops to 0 when the swap is reverted, so only a kept swap costs
            // a move.
            int move = 1;
            int count = 0;
            SessionAssistant.Solution solutionA = null;
            SessionAssistant.Solution solutionB = null;
            a.swapping = b.swapping = true;
            
            // A powerup chip counts as 1 without any analysis; otherwise MatchAnaliz's count is
            // added. Swapping a plain chip into a line of three gives count 3, so the swap stands.
            // The chips' swapping flag is set only while this analysis runs.
            if (slotA.GetChip() && slotA.GetChip().powerup != Chip.PowerupType.None)
            {
                count++;
            }
            else
            {
                solutionA = slotA.MatchAnaliz();
                if (solutionA != null)
                {
                    count += solutionA.count;
                }
            }

            if (slotB.GetChip() && slotB.GetChip().powerup != Chip.PowerupType.None)
            {
                count++;
            }
            else
            {
                solutionB = slotB.MatchAnaliz();
                if (solutionB != null)
                {
                    count += solutionB.count;
                }
            }

            a.swapping = b.swapping = false;
            
            // With no match, the chips animate back by running progress down to zero. They are
            // then snapped to their start positions and restored to their original slots with new
            // movement IDs.
            if (count == 0 && !forceSwap)
            {
                AudioAssistant.Instance.Shot("CantMove", 0f);

                while (progress > 0)
                {
                    a.transform.position = Vector3.Lerp(posA, posSlotB, progress / swapDuration);
                    b.transform.position = Vector3.Lerp(posB, posSlotA, progress / swapDuration);
                    progress -= Time.deltaTime;
                    yield return 0;
                }

                a.transform.position = posA;
                b.transform.position = posB;

                a.movementID = SessionAssistant.Instance.GetMovementID();
                b.movementID = SessionAssistant.Instance.GetMovementID();
                slotB.SetChip(b);
                slotA.SetChip(a);

                move--;
            }
            else
            {
                AudioAssistant.Instance.Shot("SwapSuccess", 0f);
            }

            slotA.waitChip = slotB.waitChip = false;

            // Moves are charged only when the swap stood and the default control handler is
            // active.
            if (move > 0 && ControlAssistant.Instance.IsCurrentHandlerDefault())
            {
                SessionAssistant.Instance.MovesCount -= move;
            }

            // Counted for both kept and reverted swaps.
            SessionAssistant.Instance.EventCount++;

            // A Rainbow swapped with a plain chip activates for chips sharing that chip's id, and
            // one swapped with a Bomb activates for that bomb. A Bomb swapped with anything but a
            // Rainbow first resolves its own match, if any, and then detonates. A plain chip's
            // solution is not submitted here.
            if (!forceSwap)
            {
                if (a is Rainbow)
                {
                    if (b.powerup == Chip.PowerupType.None)
                    {
                        a.swapping = true;
                        (a as Rainbow).ActivateForChipsById(b.id);
                    }
                    else if (b is Bomb)
                    {
                        (a as Rainbow).ActivateForBomb(b as Bomb);
                    }
                }
                else if (a is Bomb && !(b is Rainbow))
                {
                    if (solutionA != null)
                    {
                        SessionAssistant.Instance.MatchSolution(solutionA);
                    }

                    (a as Bomb).ActivatePowerupNow();
                }

                // Checked independently of a, so when both chips are Bombs, each resolves its
                // solution and detonates.
                if (b is Rainbow)
                {
                    if (a.powerup == Chip.PowerupType.None)
                    {
                        b.swapping = true;
                        (b as Rainbow).ActivateForChipsById(a.id);
                    }
                    else if (a is Bomb)
                    {
                        (b as Rainbow).ActivateForBomb(a as Bomb);
                    }
                }
                else if (b is Bomb && !(a is Rainbow))
                {
                    if (solutionB != null)
                    {
                        SessionAssistant.Instance.MatchSolution(solutionB);
                    }

                    (b as Bomb).ActivatePowerupNow();
                }
            }
            else
            {
                // In forced swaps, only bombs' solutions are resolved and no powerup is activated.
                if (a is Bomb && solutionA != null)
                {
                    SessionAssistant.Instance.MatchSolution(solutionA);
                }

                if (b is Bomb && solutionB != null)
                {
                    SessionAssistant.Instance.MatchSolution(solutionB);
                }
            }

            // Releases the Animate counter and swaping flag before the callback, so the callback
            // can start a new swap.
            SessionAssistant.Instance.Animate(-1);
            swaping = false;
            EventHelper.SafeCall(callback);
        }

        /// <summary>
        /// Moves one chip into an empty slot. Unlike the two-chip routine, it raises Animate and
        /// swaping itself and reassigns the slot only after the travel, so the chip still belongs
        /// to its old slot while it moves.
        /// </summary>
        IEnumerator SwapOneItemRoutine(Chip a, Slot sb, Side side, UnityAction callback)
        {
            int move = 0;
            SessionAssistant.Instance.Animate(1);
            swaping = true;

            var swapAnimation = GetSwapAnimation(side);
            a.PlayAnimation(swapAnimation, false);
            ShowSwapEffect(a.transform.position, side);

            var slotA = a.parentSlot;
            var slotB = sb;

            var posA = a.transform.position;
            var posB = sb.transform.position;

            slotA.waitChip = slotB.waitChip = true;

            float progress = 0;
            while (progress < swapDuration)
            {
                a.transform.position = Vector3.Lerp(posA, posB, progress / swapDuration);
                progress += Time.deltaTime;
                yield return 0;
            }

            // If the chip started collapsing into a powerup or was destroyed during the travel,
            // the move is abandoned. The slot is not reassigned and no move is charged.
            if (a.collapseToPowerup || a.destroing)
            {
                SessionAssistant.Instance.Animate(-1);
                swaping = false;
                slotA.waitChip = slotB.waitChip = false;
                yield break;
            }

            a.transform.position = posB;
            a.movementID = SessionAssistant.Instance.GetMovementID();
            slotB.SetChip(a);
            move++;

            int count = 0;
            SessionAssistant.Solution solution = null;
            a.swapping = true;
            
            // Non-Rainbow powerups count as 1. A Rainbow counts 0, so moving one into an empty
            // slot is reverted unless forceSwap is set. Plain chips are scored by MatchAnaliz on
            // the target slot.
            if (a.powerup != Chip.PowerupType.None)
            {
                if (a.powerup != Chip.PowerupType.Rainbow)
                {
                    count++;
                }
            }
            else
            {
                solution = slotB.MatchAnaliz();
                if (solution != null)
                {
                    count += solution.count;
                }
            }
            
            a.swapping = false;
            
            // Reverts by running progress back to zero, then snaps the chip home and returns it to
            // its original slot with a new movement ID.
            if (count == 0 && !forceSwap)
            {
                AudioAssistant.Instance.Shot("CantMove", 0f);

                while (progress > 0)
                {
                    a.transform.position = Vector3.Lerp(posA, posB, progress / swapDuration);
                    progress -= Time.deltaTime;
                    yield return 0;
                }

                a.transform.position = posA;
                a.movementID = SessionAssistant.Instance.GetMovementID();
                slotA.SetChip(a);
                move--;
            }
            else
            {
                AudioAssistant.Instance.Shot("SwapSuccess", 0f);
            }

            slotA.waitChip = slotB.waitChip = false;

            if (move > 0 && ControlAssistant.Instance.IsCurrentHandlerDefault())
            {
                SessionAssistant.Instance.MovesCount -= move;
            }

            SessionAssistant.Instance.EventCount++;
            if (a != null)
            {
                // Unlike the two-chip routine, a plain chip's match solution is resolved here
                // directly.
                if (solution != null)
                {
                    SessionAssistant.Instance.MatchSolution(solution);
                }

                // A moved Bomb detonates after its match, if any, is resolved, unless forceSwap is set.
                if (a is Bomb && !forceSwap)
                {
                    (a as Bomb).ActivatePowerupNow();
                }
            }

            SessionAssistant.Instance.Animate(-1);
            swaping = false;
            EventHelper.SafeCall(callback);
        }

        /// <summary>
        /// Every chip inside the radius gets an impulse along its offset from the center, scaled by
        /// force and by the squared falloff ((r−d)/r)². Its delay grows linearly with distance.
        /// Example: radius 2, distance 1 and force 10 give an impulse 0.25 times the offset times
        /// 10, with half of delay. A chip exactly at the center gets a zero impulse.
        /// </summary>
        public void Explode(Vector3 center, float radius, float force, float delay = 0)
        {
            var chips = FieldAssistant.Instance.allChips;
            foreach (var chip in chips)
            {
                if (!chip || !chip.parentSlot)
                    continue;
                var distance = (chip.transform.position - center).magnitude;
                if (distance > radius)
                    continue;
                var force_ = (chip.transform.position - center) * force;
                force_ *= Mathf.Pow((radius - distance) / radius, 2);
                chip.AddImpulse(force_, distance / radius * delay);
            }
        }

        /// <summary>
        /// Builds the sequence in phases: a 0.1 s lead-in, a 0.5 s punch that offsets by punchVec,
        /// scales to upScale and optionally rotates, a fly to pos, and a 0.1 s final phase with an
        /// optional fade. It returns the total length so callers can wait for it.
        /// </summary>
        public float CollectElemFlyTo(Transform elem, Vector3 pos, Vector3 punchVec, 
            float rotate = 0, float startScale = 1, float upScale = 0.5f, float endScale = 0.5f, bool fade = true,
            float speed = 8)
        {
            var flySpeed = speed;
            var punchDuration = 0.5f;

            // The fly time uses the distance from the pre-punch position, shortened randomly by up
            // to 20%. For example, 4 units at speed 8 gives 0.4 to 0.5 s.
            var flyDuration = Vector3.Distance(elem.position, pos) / flySpeed * UnityEngine.Random.Range(0.8f, 1f);
            var fadeDuration = 0.1f;
            
            // A startScale of zero leaves the element's current scale unchanged.
            if (startScale != 0)
                elem.localScale = Vector3.one * startScale;
            
            Tweener tween_rotate = null;
            Tweener tween_fade = null;
            var seq = DOTween.Sequence();
            var tween_pos_1 = elem.DOMove(elem.position + punchVec, punchDuration)
                .SetEase(Ease.OutCirc);
            var tween_scale_1 = elem.DOScale(upScale, punchDuration)
                .SetEase(Ease.OutCirc);
            if (rotate != 0)
            {
                tween_rotate = 
                    elem.DORotate(new Vector3(0, 0, rotate), punchDuration)
                        .SetEase(Ease.OutCirc);
            }
            var tween_pos_2_x = elem.DOMoveX(pos.x, flyDuration)
                .SetEase(collectChipFlyCurve);
            // Y runs for 85–100% of the X duration, so X and Y usually finish at different times
            // and the path bends.
            var tween_pos_2_y = elem.DOMoveY(pos.y, flyDuration * UnityEngine.Random.Range(0.85f, 1f))
                .SetEase(collectChipFlyCurve);
            var tween_scale_2 = elem.DOScale(endScale, flyDuration)
                .SetEase(Ease.Linear);
            var tween_scale_3 = elem.DOScale(endScale, fadeDuration)
                .SetEase(Ease.Linear);
            // Fading needs a SpriteRenderer; without one, the final phase only holds the scale.
            if (fade)
            {
                var spriteRenderer = elem.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    tween_fade = spriteRenderer.DOColor(Constants.TRANSPARENT_COLOR, fadeDuration)
                        .SetEase(Ease.Linear);
                }
            }

            seq.Append(tween_pos_1);
            seq.Join(tween_scale_1);
            if (rotate != 0)
            {
                seq.Join(tween_rotate);
            }
            seq.Append(tween_pos_2_x);
            seq.Join(tween_pos_2_y);
            seq.Join(tween_scale_2);
            seq.Append(tween_scale_3);
            if (fade)
            {
                seq.Join(tween_fade);
            }
            seq.PrependInterval(0.1f);
            return seq.Duration();
        }

        /// <summary>
        /// A single fly phase with separate X and Y easing curves and linear scaling, lasting
        /// distance divided by flySpeed. It returns that duration.
        /// </summary>
        public float NewRainbowFlyTo(Transform elem, Vector3 pos, Vector3 punchVec, float punchDuration = 0.4f,
            float startScale = 1, float upScale = 0.5f, float endScale = 0.5f, float flySpeed = 8)
        {
            var flyDuration = Vector3.Distance(elem.position, pos) / flySpeed;
            
            if (startScale != 0)
                elem.localScale = Vector3.one * startScale;
            
            var seq = DOTween.Sequence();
            var tween_pos_2_x = elem.DOMoveX(pos.x, flyDuration)
                .SetEase(rainbowXFlyCurve);
            var tween_pos_2_y = elem.DOMoveY(pos.y, flyDuration)
                .SetEase(rainbowYFlyCurve);
            var tween_scale_2 = elem.DOScale(endScale, flyDuration)
                .SetEase(Ease.Linear);

            seq.Append(tween_pos_2_x);
            seq.Join(tween_pos_2_y);
            seq.Join(tween_scale_2);
            return seq.Duration();
        }

        /// <summary>
        /// Raises the Animate and Matching counters before starting the coroutine, which lowers
        /// both at its end. isDoubleBonus becomes the routine's isRocket flag.
        /// </summary>
        public void CollapseChipsToBomb(int radius, int x, int y, List<Chip> allChips, bool isDoubleBonus = false)
        {
            SessionAssistant.Instance.Animate(1);
            SessionAssistant.Instance.Matching(1);

            StartCoroutine(CollapseChipsToBombRoutine(radius, x, y, allChips, isDoubleBonus));
        }

        IEnumerator CollapseChipsToBombRoutine(int radius, int x, int y, List<Chip> allChips, bool isRocket = false)
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                if (allChips == null || allChips.Count == 0)
                {
                    Debug.LogError("allChips list is empty!");
                }
            }

            var slot = FieldAssistant.Instance.GetSlot(x, y);
            var point = slot.transform.position;
            float maxDelay = 0;
            var flySpeed = 7f;

            // Grid coordinates are captured before any chip is processed;
            // GetLineExplosionForBomb_R0 reads these in list order.
            var pos = new Vector2Int[allChips.Count];
            for (int i = 0; i < pos.Length; i++)
            {
                pos[i] = new Vector2Int(allChips[i].X, allChips[i].Y);
            }

            // Each live chip is marked as collapsing and its slot's match is processed. Chips that
            // are not swap-locked are removed from the field list and tweened linearly to the
            // target slot. For example, a chip 3.5 units away flies for 0.5 s, and maxDelay keeps
            // the longest flight time.
            foreach (var chip in allChips)
            {
                if (chip && chip.parentSlot)
                {
                    chip.collapseToPowerup = true;
                    chip.parentSlot.ProcessMatch(true, true);

                    if (!chip.LockSwap)
                    {
                        FieldAssistant.Instance.allChips.Remove(chip);
                        var distance = (chip.transform.position - point).magnitude;
                        var time = distance / flySpeed;
                        if (time > maxDelay)
                            maxDelay = time;

                        var seq = chip.transform.DOMove(point, time);
                        seq.SetEase(Ease.Linear);
                    }
                }
            }

            // With bomb matching disabled, no bomb is created and the routine continues without
            // waiting.
            if (SessionAssistant.Instance.canMatchBombs)
            {
                if (slot.GetChip())
                    slot.GetChip().OnClear();

                Bomb bomb;
                if (!isRocket)
                {
                    // The prefab name caps the radius at 4, so radius 6 loads "Bomb_R4". A
                    // radius-0 bomb switches to line explosion 0 when the collapsed chips ran
                    // mostly along a row.
                    bomb = FieldAssistant.Instance
                        .GetNewChip<Bomb>("Bomb_R" + Mathf.Min(radius, 4), slot, true);

                    if (radius == 0 && GetLineExplosionForBomb_R0(pos))
                    {
                        bomb.ChangeLineExplosion(0);
                    }
                }
                else
                {
                    // The rocket keeps the uncapped radius and is initialised with radius + 1.
                    bomb = FieldAssistant.Instance.GetNewChip<BombRocket>("Bomb_Rocket", slot, true);
                    bomb.Radius = radius;
                    (bomb as BombRocket).Initialize(radius + 1);
                }

                // Gravity stays off for the new bomb until the longest chip flight has finished,
                // plus 0.01 s.
                bomb.LockGravity = true;

                yield return new WaitForSeconds(maxDelay + 0.01f);

                bomb.LockGravity = false;
            }

            // Clears the collapse flag on chips that are not being destroyed, so they can be
            // swapped and matched again.
            foreach (var chip in allChips)
            {
                if (chip && !chip.destroing)
                {
                    chip.collapseToPowerup = false;
                }
            }

            SessionAssistant.Instance.Animate(-1);
            SessionAssistant.Instance.Matching(-1);
        }

        /// <summary>
        /// Compares only consecutive entries. An equal x counts toward columns, and otherwise an
        /// equal y counts toward rows. The result is true only when rows strictly win:
        /// (1,2),(2,2),(3,2) gives 2 rows and 0 columns, so true. Ties, and lists with fewer than
        /// two entries, give false.
        /// </summary>
        bool GetLineExplosionForBomb_R0(Vector2Int[] allChips)
        {
            int colCount = 0;
            int rowCount = 0;

            for (int i = 0; i < allChips.Length - 1; i++)
            {
                if (allChips[i].x == allChips[i + 1].x)
                {
                    colCount++;
                }
                else if (allChips[i].y == allChips[i + 1].y)
                {
                    rowCount++;
                }
            }

            if (rowCount > colCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the swap side to the chip's swap animation name; an unknown side throws.
        /// </summary>
        string GetSwapAnimation(Side swapSide)
        {
            switch (swapSide)
            {
                case Side.Left:
                    return "ChipMatchHorizontal_D";
                case Side.Right:
                    return "ChipMatchHorizontal_T";
                case Side.Top:
                    return "ChipMatchVertical_T";
                case Side.Bottom:
                    return "ChipMatchVertical_D";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Plays the "CantMove" sound on every call, before the side is mapped; an unknown side
        /// returns an empty name.
        /// </summary>
        string GetFakeSwapAnimation(Side swapSide)
        {
            AudioAssistant.Instance.Shot("CantMove", 0f);

            switch (swapSide)
            {
                case Side.Left:
                    return "ChipMatchFailLeft";
                case Side.Right:
                    return "ChipMatchFailRight";
                case Side.Top:
                    return "ChipMatchFailUp";
                case Side.Bottom:
                    return "ChipMatchFailDown";
            }

            return string.Empty;
        }

        /// <summary>
        /// Rotates the effect so its local right axis points toward the swap side; Right gives the
        /// identity rotation. The effect comes from ContentAssistant under "MatchEffect" and is
        /// placed at the given position.
        /// </summary>
        void ShowSwapEffect(Vector3 swappedPosition, Side swapSide)
        {
            Quaternion rot;
            switch (swapSide)
            {
                case Side.Bottom:
                    rot = Quaternion.FromToRotation(Vector3.right, Vector3.down);
                    break;
                case Side.Top:
                    rot = Quaternion.FromToRotation(Vector3.right, Vector3.up);
                    break;
                case Side.Left:
                    rot = Quaternion.FromToRotation(Vector3.right, Vector3.left);
                    break;
                case Side.Right:
                    rot = Quaternion.FromToRotation(Vector3.right, Vector3.right);
                    break;
                default:
                    rot = Quaternion.identity;
                    break;
            }

            var effectPs = ContentAssistant.Instance.GetItem<ParticleEffectBase>("MatchEffect");
            effectPs.transform.position = swappedPosition;
            effectPs.transform.rotation = rot;
        }
    }
}
