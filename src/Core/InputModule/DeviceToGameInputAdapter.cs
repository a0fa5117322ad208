/*
 * Turns pointer positions in world space into game-level input and reacts to that input on the
 * board. DeviceToGameInputAdapter looks up the IGameInputHandler under each pointer event with a
 * 2D physics point test. It remembers one press at a time, so PointerDown has to come before
 * PointerMove and PointerUp for a swipe or a click to be reported. DefaultHandlerVisitor is a
 * shared single instance that keeps the currently selected slot. Its per-type OnClick and OnSwap
 * overloads decide whether a tap selects, swaps, activates a bomb or only plays feedback, and
 * whether a swipe starts a swap animation.
 */
using UnityEngine;
using UnityEngine.Events;
using Match3Engine;
using Match3Engine.Abilities;

namespace Core.InputModule
{
    using GameHandlers;
    
    /// <summary>
    /// Raises the down, up, click and swap events from raw pointer calls. The only state it keeps
    /// between calls is the current press.
    /// </summary>
    public class DeviceToGameInputAdapter
    {
        /// <summary>
        /// State of one press. It is created when PointerDown hits a handler and cleared by the
        /// next PointerUp.
        /// </summary>
        private class GameInputHandlerData
        {
            /// <summary>
            /// Set once a swap has been raised for this press, so later moves stay silent and the
            /// release does not also count as a click.
            /// </summary>
            public bool swapped;
            public IGameInputHandler handler;
            /// <summary>
            /// Holds the hit handler's transform position, not the pointer's, so the drag distance
            /// is measured from the handler's centre.
            /// </summary>
            public Vector3 downPressPosition;
        }

        /// <summary>
        /// Null whenever no press on a handler is active, which makes PointerMove do nothing.
        /// </summary>
        private GameInputHandlerData _pressedHandlerData;

        public event UnityAction<IGameInputHandler> OnGameHandlerDown;

        public event UnityAction<IGameInputHandler> OnGameHandlerUp;

        public event UnityAction<IGameInputHandler> OnGameHandlerClick;

        /// <summary>
        /// Carries the pressed handler and the dominant direction of the drag.
        /// </summary>
        public event UnityAction<IGameInputHandler, Side> OnGameHandlerSwap;

        public event UnityAction<IGameInputHandler, Vector3, Side> OnGameHandlerMove;

        /// <summary>
        /// Drag distance, in world units, that the pointer must exceed from the handler's position
        /// before a swap is raised.
        /// </summary>
        private const float MOVE_STEP = 0.4f; 

        public void PointerDown(Vector3 worldPosition)
        {
            // A press that hits nothing leaves the previous press state untouched, and no event is
            // raised.
            var handler = GetHandler(worldPosition, out var handlerPosition);
            if (handler != null)
            {
                _pressedHandlerData = new GameInputHandlerData
                {
                    swapped = false,
                    handler = handler,
                    downPressPosition = handlerPosition
                };

                OnGameHandlerDown?.Invoke(handler);
            }
        }

        public void PointerMove(Vector3 worldPosition)
        {
            if (_pressedHandlerData != null)
            {
                // Uses the handler's z so that depth never adds to the drag distance.
                worldPosition = new Vector3(worldPosition.x, worldPosition.y, _pressedHandlerData.downPressPosition.z);

                var swapDirection = worldPosition - _pressedHandlerData.downPressPosition;
                // Example: handler at (0,0) and pointer at (0.3,0.5) gives a magnitude of about
                // 0.58, which is over 0.4. Because |x| < |y| and y > 0, the side is Top. When |x|
                // equals |y|, the horizontal branch wins.
                if (!_pressedHandlerData.swapped && MOVE_STEP < swapDirection.magnitude)
                {
                    if (OnGameHandlerSwap != null)
                    {
                        if (Mathf.Abs(swapDirection.x) < Mathf.Abs(swapDirection.y))
                        {
                            OnGameHandlerSwap(
                                _pressedHandlerData.handler,
                                0f < swapDirection.y ? Side.Top : Side.Bottom
                            );
                        }
                        else
                        {
                            OnGameHandlerSwap(
                                _pressedHandlerData.handler, 
                                0f < swapDirection.x ? Side.Right : Side.Left
                            );
                        }
                    }
                    // The flag is flipped even when no one is subscribed, so the swipe still
                    // suppresses the click. It goes from false to true only once per press.
                    _pressedHandlerData.swapped = !_pressedHandlerData.swapped;
                }
            }
        }

        public void PointerUp(Vector3 worldPosition)
        {
            // Up is raised for whatever handler is under the release point, even if the press
            // began elsewhere or hit nothing.
            var handler = GetHandler(worldPosition, out var handlerPosition);
            if (handler != null)
            {
                OnGameHandlerUp?.Invoke(handler);

                // A click needs the release to land on the same handler that was pressed, with no
                // swap during the drag.
                if (_pressedHandlerData != null
                    && !_pressedHandlerData.swapped
                    && handler == _pressedHandlerData.handler)
                {
                    OnGameHandlerClick?.Invoke(handler);
                }
            }
            // Cleared in every case, including a release over empty space, so the next gesture
            // starts fresh.
            _pressedHandlerData = null;
        }

        private IGameInputHandler GetHandler(Vector3 position, out Vector3 handlerPosition)
        {
            // A zero direction turns the raycast into a point test at the x,y of position.
            var hit = Physics2D.Raycast(position, Vector2.zero);
            var handlerTransform = hit.transform;
            // Uses the Unity object truth test. When nothing is hit, handlerPosition falls back to
            // the query position and null is returned.
            if (handlerTransform)
            {
                handlerPosition = handlerTransform.position;
                // Can still return null if the hit object has no IGameInputHandler component.
                return handlerTransform.GetComponent<IGameInputHandler>();
            }
            handlerPosition = position;
            return null;
        }
    }

    namespace GameHandlers
    {
        /// <summary>
        /// Lazily created single instance. Every caller shares the one selected slot, which it
        /// changes through taps, swaps and deactivation.
        /// </summary>
        public class DefaultHandlerVisitor : IHandlerVisitor
        {
            private Slot _selectedSlot;

            private static DefaultHandlerVisitor _instance;

            private DefaultHandlerVisitor() { }

            public static DefaultHandlerVisitor GetInstance()
            {
                if (_instance == null)
                {
                    _instance = new DefaultHandlerVisitor();
                }
                return _instance;
            }

            public void OnActivate() { }

            /// <summary>
            /// Deactivating drops any selection, so its highlight does not outlive the visitor's
            /// turn.
            /// </summary>
            public void OnDeactivate()
            {
                DeselectSelectedSlot();
            }

            public void OnPressDown(Slot slot) { }

            public void OnPressDown(Chip chip) { }

            public void OnPressUp(Slot slot) { }

            public void OnPressUp(Chip chip) { }

            /// <summary>
            /// Tap-to-swap logic. With nothing selected, a swappable slot becomes selected. Tapping
            /// the selected slot again clears it. Tapping a neighbour of a swappable selected chip
            /// swaps toward the tapped slot. Any other swappable slot moves the selection there,
            /// and anything else clears it. A slot counts as swappable only if the slot is unlocked
            /// and its chip exists and is unlocked.
            /// </summary>
            public void OnClick(Slot slot)
            {
                if (_selectedSlot != null)
                {
                    if (_selectedSlot == slot)
                    {
                        DeselectSelectedSlot();
                    }
                    else if (_selectedSlot.SwapUnlocked() && _selectedSlot.GetChip() 
                        && _selectedSlot.GetChip().SwapUnlocked())
                    {
                        // The direction runs from the selected chip toward the tapped slot. It is
                        // Null when the two slots are not orthogonal neighbours.
                        Side swapDir = GetSwapSide(slot, _selectedSlot.GetChip());
                        if (swapDir != Side.Null)
                        {
                            OnSwap(_selectedSlot.GetChip(), swapDir);
                            DeselectSelectedSlot();
                        }
                        else if (slot.SwapUnlocked() && slot.GetChip()
                            && slot.GetChip().SwapUnlocked())
                        {
                            // Hides the old highlight before switching, so at most one slot ever
                            // shows a selection.
                            _selectedSlot.HideSelection();
                            _selectedSlot = slot;
                            _selectedSlot.ShowSelection();
                            AudioAssistant.Instance.Shot(slot.GetChip().AudioFXData.ClickClipName);
                        }
                        else
                        {
                            DeselectSelectedSlot();
                        }
                    }
                    else if (slot.SwapUnlocked() && slot.GetChip()
                        && slot.GetChip().SwapUnlocked())
                    {
                        _selectedSlot.HideSelection();
                        _selectedSlot = slot;
                        _selectedSlot.ShowSelection();
                        AudioAssistant.Instance.Shot(slot.GetChip().AudioFXData.ClickClipName);
                    }
                    else
                    {
                        DeselectSelectedSlot();
                    }
                }
                else if (slot.SwapUnlocked() && slot.GetChip() 
                    && slot.GetChip().SwapUnlocked())
                {
                    _selectedSlot = slot;
                    _selectedSlot.ShowSelection();
                    AudioAssistant.Instance.Shot(slot.GetChip().AudioFXData.ClickClipName);
                }
                // Any tap on a slot also closes the booster buttons if they are open.
                if (HUDController.Instance.IsBoosterButtonsShown)
                    HUDController.Instance.OnSettingsPressed(false);
            }

            /// <summary>
            /// Plays the tap feedback (poke effect, click sound, squash), then passes the tap on to
            /// the parent slot's selection logic.
            /// </summary>
            public void OnClick(Chip chip)
            {
                if (chip)
                {
                    PoolManager.Instance.PokeChip_Pool.GetObject().Spawn(null, chip.transform.position);
                    AudioAssistant.Instance.Shot(chip.AudioFXData.ClickClipName);
                    chip.PlayAnimation("ChipTapSquash");
                }
                OnClick(chip.parentSlot);
            }

            /// <summary>
            /// The first tap selects the bomb's slot like a normal chip. A second tap on the
            /// already selected slot tries to activate it.
            /// </summary>
            public void OnClick(Bomb bomb)
            { 
                if (_selectedSlot == bomb.parentSlot)
                {
                    // EventCount goes up on every activation attempt. A move is charged and the
                    // selection cleared only when ActivatePowerup reports success.
                    SessionAssistant.Instance.EventCount += 1;
                    if (bomb.ActivatePowerup())
                    {
                        SessionAssistant.Instance.MovesCount -= 1;
                        DeselectSelectedSlot();
                    }
                }
                else
                {
                    // Finishes any running animation so the tap feedback starts clean, then
                    // returns to the looping idle.
                    bomb.ForceFinishAnimation();
                    OnClick((Chip)bomb);
                    bomb.PlayAnimation("Idle", true);
                }
            }

            public void OnClick(BombRocket bombRocket)
            {
                // The cast picks the Bomb overload at compile time, so rockets share the bomb's
                // select-then-activate behaviour.
                OnClick((Bomb)bombRocket);
            }

            public void OnClick(Nut nut)
            {
                AudioAssistant.Instance.Shot(nut.AudioFXData.ClickClipName);
                // The cast sends the nut through the general chip tap path after its own click
                // sound.
                OnClick((Chip)nut);
            }

            public void OnClick(Rainbow rainbow)
            {
                // A Rainbow never pairs with a selected Juice by tap. OnClick(Juice) and the two OnSwap
                // overloads below block the reverse pairing and the swipe version.
                if (_selectedSlot != null && _selectedSlot.GetChip<Juice>())
                        return;

                // Goes straight to the slot logic and skips the chip tap effects.
                OnClick(rainbow.parentSlot);
            }

            /// <summary>
            /// Plays feedback only. It never touches the selection.
            /// </summary>
            public void OnClick(ColorBottle bottle)
            {
                PoolManager.Instance.Block_Effects_Pools[7].GetObject().Spawn(null, bottle.transform.position);
                AudioAssistant.Instance.Shot(bottle.AudioFXData.ClickClipName);
            }

            public void OnClick(ColorBlock colorBlock)
            {
                AudioAssistant.Instance.Shot(colorBlock.AudioFXData.ClickClipName);

                colorBlock.StopAnimation();
                colorBlock.PlayAnimation("Locked");
            }

            public void OnClick(Bottle bottle)
            {
                AudioAssistant.Instance.Shot(bottle.AudioFXData.ClickClipName);

                if (!bottle.AnimationIsPlaying)
                    bottle.PlayAnimation("Locked");
            }

            public void OnClick(Turtle turtle)
            {
                AudioAssistant.Instance.Shot(turtle.AudioFXData.ClickClipName);

                turtle.StopAnimation();
                turtle.PlayAnimation("Tap");
                turtle.PlayAnimation("Idle", true);
            }

            public void OnClick(Juice juice)
            {
                // The mirror of the Rainbow check: a Juice tap is ignored while a Rainbow is
                // selected.
                if (_selectedSlot != null && _selectedSlot.GetChip<Rainbow>())
                        return;

                AudioAssistant.Instance.Shot(juice.AudioFXData.ClickClipName);

                juice.StopAnimation();
                juice.PlayAnimation("Bell_toll");
                // Bypasses the generic chip feedback. The bell animation takes its place before
                // the selection logic runs.
                OnClick(juice.parentSlot);
            }

            public void OnClick(Ground ground)
            {
                PoolManager.Instance.Block_Effects_Pools[6].GetObject().Spawn(null, ground.transform.position);
                AudioAssistant.Instance.Shot(ground.AudioFXData.ClickClipName);

                ground.PlayAnimation("Locked", false);
            }

            /// <summary>
            /// With no selection, a tap on a locked item only plays feedback. With a selection, it
            /// is treated as a tap on the slot at the locker's grid position, which can swap the
            /// selected chip toward it, move the selection or clear it.
            /// </summary>
            public void OnClick(LockAbility locker)
            {
                if (_selectedSlot == null)
                {
                    PoolManager.Instance.Block_Effects_Pools[4].GetObject().Spawn(null, locker.transform.position);
                    AudioAssistant.Instance.Shot(locker.AudioFXData.ClickClipName);

                    locker.PlayAnimation("Locked", false, true);
                }
                else
                {
                    var slot = FieldAssistant.Instance.GetSlot(locker.X, locker.Y);
                    OnClick(slot);
                }
            }

            public void OnClick(Stone stone)
            {
                PoolManager.Instance.Block_Effects_Pools[5].GetObject().Spawn(null, stone.transform.position);
                AudioAssistant.Instance.Shot(stone.AudioFXData.ClickClipName);
                stone.PlayAnimation("Locked", false, true);
            }

            public void OnClick(Block block)
            {
                PoolManager.Instance.Block_Effects_Pools[0].GetObject().Spawn(null, block.transform.position);
                AudioAssistant.Instance.Shot(block.AudioFXData.ClickClipName);
                
                // Resets the pose before playing the animation, so it starts from neutral rotation
                // and unit scale.
                block.transform.localRotation = Quaternion.identity;
                block.transform.localScale = Vector3Int.one;
                block.PlayAnimation("Locked", false, true);
            }

            public void OnClick(Ice ice)
            {
                PoolManager.Instance.Block_Effects_Pools[3].GetObject().Spawn(null, ice.transform.position);
                AudioAssistant.Instance.Shot(ice.AudioFXData.ClickClipName);
                ice.PlayAnimation("Locked", false, true);
            }

            /// <summary>
            /// Plays an effect and a sound only, with no animation.
            /// </summary>
            public void OnClick(Yogurt yogurt)
            {
                PoolManager.Instance.Block_Effects_Pools[2].GetObject().Spawn(null, yogurt.transform.position);
                AudioAssistant.Instance.Shot(yogurt.AudioFXData.ClickClipName);

            }

            public void OnClick(Grass grass)
            {
                PoolManager.Instance.Block_Effects_Pools[1].GetObject().Spawn(null, grass.transform.position);
                AudioAssistant.Instance.Shot(grass.AudioFXData.ClickClipName);

                // Plays the clip through the Animation component directly instead of
                // PlayAnimation.
                grass.GetComponent<Animation>().Play("Locked");
            }

            public void OnClick(Soil soil)
            {
                PoolManager.Instance.Block_Effects_Pools[6].GetObject().Spawn(null, soil.transform.position);
                AudioAssistant.Instance.Shot(soil.AudioFXData.ClickClipName);

                soil.PlayAnimation("Locked", false, true);
            }

            public void OnClick(Snail snail)
            {
                // Ignores the tap unless the snail allows it right now.
                if (snail.CanTapSnail())
                {
                    snail.StopAnimation();
                    snail.PlayAnimation("SnailTap",false, true);
                    snail.PlayAnimation("SnailIdle", true, false);
                    AudioAssistant.Instance.Shot(snail.AudioFXData.ClickClipName);
                }
            }

            public void OnClick(Transporter transporter)
            {
                // Forwards the tap to the chip the transporter carries. An empty transporter does
                // nothing.
                if (transporter.GetChip())
                    OnClick(transporter.GetChip());
            }

            public void OnSwap(Slot slot, Side swapSide) { }

            /// <summary>
            /// A swipe first clears any tap selection, so no highlight is left behind, then starts
            /// the swap animation in the swipe direction. A chip with no parent slot is not
            /// swapped.
            /// </summary>
            public void OnSwap(Chip chip, Side swapSide)
            {
                if (chip.parentSlot)
                {
                    DeselectSelectedSlot();
                    AnimationAssistant.Instance.SwapChipTo(chip, swapSide);
                }

                if (HUDController.Instance.IsBoosterButtonsShown)
                    HUDController.Instance.OnSettingsPressed(false);
            }

            public void OnSwap(Bomb bomb, Side swapSide)
            {
                OnSwap((Chip)bomb, swapSide);
            }

            public void OnSwap(Rainbow rainbow, Side swapSide)
            {
                // Looks up the neighbour on the swipe side and cancels the swipe if that neighbour
                // holds a Juice.
                var targetSlot = rainbow.parentSlot[swapSide];
                if (targetSlot && targetSlot.GetChip<Juice>())
                    return;

                OnSwap((Chip)rainbow, swapSide);
            }

            /// <summary>
            /// These item types ignore swipes entirely.
            /// </summary>
            public void OnSwap(LockAbility locker, Side swapSide) { }

            public void OnSwap(Stone stone, Side swapSide) { }

            public void OnSwap(ColorBottle bottle, Side swapSide) { }

            public void OnSwap(Snail snail, Side swapSide) { }

            public void OnSwap(Block block, Side swapSide) { }

            public void OnSwap(Juice juice, Side swapSide)
            {
                var targetSlot = juice.parentSlot[swapSide];
                // The mirror of the Rainbow swipe check: a swipe into a Rainbow is cancelled.
                if (targetSlot && targetSlot.GetChip<Rainbow>())
                    return;

                OnSwap((Chip)juice, swapSide);
            }

            /// <summary>
            /// Safe to call with nothing selected. It hides the highlight before forgetting the
            /// slot.
            /// </summary>
            private void DeselectSelectedSlot()
            {
                if (_selectedSlot != null)
                {
                    _selectedSlot.HideSelection();
                    _selectedSlot = null;
                }
            }

            public Slot GetSelectedSlot()
            {
                return _selectedSlot;
            }

            /// <summary>
            /// Finds which neighbour of target holds swapedChip and returns the side that chip must
            /// move toward to reach target. For example, if the chip sits in target's top slot, the
            /// result is Bottom. Returns Null if the chip is not adjacent.
            /// </summary>
            private Side GetSwapSide(Slot target, Chip swapedChip)
            {
                if (target.topSlot && target.topSlot.GetChip() == swapedChip)
                    return Side.Bottom;
                if (target.bottomSlot && target.bottomSlot.GetChip() == swapedChip)
                    return Side.Top;
                if (target.rightSlot && target.rightSlot.GetChip() == swapedChip)
                    return Side.Left;
                if (target.leftSlot && target.leftSlot.GetChip() == swapedChip)
                    return Side.Right;

                return Side.Null;
            }
        }
    }
}
