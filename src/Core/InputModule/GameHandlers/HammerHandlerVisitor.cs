/*
 * Handles taps while the hammer booster is selected: swaps and presses are ignored, and a click on
 * a slot, chip or board item starts one strike on that object. Every strike goes through
 * ApplyHammer, which refuses new strikes while one runs and starts a coroutine on the target. The
 * coroutine shows an effect, waits half a second, then runs the item's action. If that action
 * reports true, the booster is spent and input returns to the default visitor. A delayed callback
 * afterwards clears the busy flag, removes the effect and signals a movement change.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Match3Engine;
using Match3Engine.Abilities;

namespace Core.InputModule.GameHandlers
{
    public class HammerHandlerVisitor : IHandlerVisitor
    {
        /// <summary>
        /// True from the moment a strike starts until the delayed callback at the end of
        /// ApplyHammerRoutine; while true, ApplyHammer ignores every click, so strikes never
        /// overlap.
        /// </summary>
        private bool 	 _hammerBoosterInProgress = false;
        private static HammerHandlerVisitor _instance;

        private HammerHandlerVisitor() { }

        /// <summary>
        /// Lazily creates the single shared instance; because it lives across activations, the busy
        /// flag has to be reset in OnActivate.
        /// </summary>
        public static HammerHandlerVisitor GetInstance()
        {
            if (_instance == null)
            {
                _instance = new HammerHandlerVisitor();
            }

            return _instance;
        }

        #region Visitor

        public void OnActivate()
        {
            // Clears any busy flag left from an earlier use so the first click after selecting the
            // booster is accepted.
            _hammerBoosterInProgress = false;
        }

        public void OnDeactivate() { }

        public void OnPressDown(Slot slot) { }

        public void OnPressDown(Chip chip) { }

        public void OnPressUp(Slot slot) { }

        public void OnPressUp(Chip chip) { }

        public void OnClick(Slot slot)
        {
            // A slot with no chip and no slot ability has nothing to hit, so no strike starts and
            // the booster stays selected.
            if (slot.GetChip() == null && slot.GetFirstSlotAbility(true) == null)
                return;

            // The bool returned by OnExplode decides whether the booster is spent.
            ApplyHammer(slot, slot.OnExplode);
        }

        public void OnClick(Chip chip)
        {
            // Chips with this id get no strike; any other chip is hit through its slot, so the
            // slot's own rules apply.
            if (chip.id == 20)
                return;

            OnClick(chip.parentSlot);
        }

        public void OnClick(Transporter transporter)
        {
            Chip chip = transporter.GetChip();
            // Only a chip that exists and does not have LockGravity set is forwarded; otherwise
            // clicking a transporter does nothing.
            if (chip && !chip.LockGravity)
                OnClick(chip);
        }

        public void OnClick(Bomb bomb)
        {
            ApplyHammer(bomb, () => bomb.TryCrush());
        }

        public void OnClick(BombRocket bombRocket)
        {
            ApplyHammer(bombRocket, bombRocket.OnExplode);
        }

        public void OnClick(Rainbow rainbow)
        {
            ApplyHammer(rainbow, () => RainbowAttack(rainbow));
        }

        public void OnClick(LockAbility locker)
        {
            ApplyHammer(locker, locker.Attack);
        }

        public void OnClick(Stone stone)
        {
            ApplyHammer(stone, () => stone.TryCrush());
        }

        public void OnClick(ColorBottle bottle) { }

        public void OnClick(Snail snail)
        {
            ApplyHammer(snail, snail.OnExplode);
        }

        public void OnClick(Turtle turtle)
        {
            ApplyHammer(turtle, () => turtle.TryCrush());
        }

        public void OnClick(Ground ground)
        {
            ApplyHammer(ground, ground.TryCrush);
        }

        public void OnSwap(Slot slot, Side swapSide) { }

        public void OnSwap(Chip chip, Side swapSide) { }

        public void OnSwap(Bomb bomb, Side swapSide) { }

        public void OnSwap(Rainbow rainbow, Side swapSide) { }

        public void OnSwap(LockAbility locker, Side swapSide) { }

        public void OnSwap(Stone stone, Side swapSide) { }

        public void OnSwap(ColorBottle bottle, Side swapSide) { }

        public void OnSwap(Snail snail, Side swapSide) { }

        public void OnSwap(Block block, Side swapSide) { }

        #endregion

        #region Booster activation

        private void ApplyHammer(MonoBehaviour target, System.Func<bool> itemAction)
        {
            if (!_hammerBoosterInProgress)
            {
                // Set before the coroutine starts so that a second click arriving before the first
                // wait ends is refused.
                _hammerBoosterInProgress = !_hammerBoosterInProgress;
                // The coroutine runs on the target component, so Unity stops it if that object is
                // destroyed or deactivated first.
                target.StartCoroutine(ApplyHammerRoutine(target.transform.position, itemAction));
            }
        }

        private IEnumerator ApplyHammerRoutine(Vector3 position, System.Func<bool> itemAction)
        {
            EffectBase hammerEffect = PoolManager.Instance.HammerBoosterEffect_Pool.GetObject().Spawn(null, position);
            // This one wait object serves both the half-second pause before the action and the
            // delay handed to InvokeHelper at the end.
            WaitForSeconds wait = new WaitForSeconds(0.5f);

            yield return wait;

            SessionAssistant.Instance.EventCount++;

            // False leaves the booster selected and this visitor active, so the player can strike
            // another target; true plays the crush effect and sound, spends the booster (analytics
            // only when UseBooster succeeds) and switches input back to the default visitor.
            if (itemAction.Invoke())
            {
                PoolManager.Instance.HammerBoosterCrushEffect_Pool.GetObject().Spawn(null, position);
                AudioAssistant.Instance.Shot("BroomUse");

                if (GameController.Instance.UseBooster(BoosterType.Broom))
                {
                    SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Broom);
                }

                GameController.Instance.DeselectBooster(BoosterType.Broom);
                ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
            }

            // These run whether or not the strike hit, so booster buttons and swapping are
            // refreshed after every attempt.
            HUDController.Instance.RefreshBoosterButtons();
            ControlAssistant.Instance.UnlockSwap();
            // The busy flag stays set for one more wait after the action, so clicks remain blocked
            // until this callback runs.
            InvokeHelper.Invoke(() =>
            {
                _hammerBoosterInProgress = false;

                hammerEffect.Despawn();

                SessionAssistant.logic.MovementIDChanged();
            }, wait);
        }
        #endregion

        /// <summary>
        /// Counts board chips with ids 0 to 6 and activates the rainbow for the most common id; the
        /// strict greater-than keeps the lowest id on ties, and with no such chips id stays 0.
        /// Example: counts {2,5,5,1,0,0,0} give id 1. Always returns true, so the booster is spent.
        /// </summary>
        private bool RainbowAttack(Rainbow rainbow)
        {
            int[] chipCounts = new int[7];
            foreach (Chip chip in FieldAssistant.Instance.allChips)
            {
                if (chip.id > -1 && chip.id < 7)
                    chipCounts[chip.id]++;
            }
            int id = 0;
            int max = 0;
            for (int i = 0; i < chipCounts.Length; i++)
            {
                if (chipCounts[i] > max)
                {
                    max = chipCounts[i];
                    id = i;
                }
            }
            rainbow.ActivateForChipsById(id);
            return true;
        }
        
        public void OnClick(Juice juice) { }

        public void OnClick(Nut nut)
        {
            // TryCrush's result is ignored and the lambda returns true, so for nuts and the items
            // handled the same way below the booster is spent on any strike.
            ApplyHammer(nut, () =>
            {
                nut.TryCrush();
                return true;
            });
        }

        public void OnClick(Block block)
        {
            ApplyHammer(block, () =>
            {
                block.TryCrush();
                return true;
            });
        }

        public void OnClick(ColorBlock colorBlock)
        {
            ApplyHammer(colorBlock, () =>
            {
                colorBlock.TryCrush();
                return true;
            });
        }

        public void OnClick(Bottle bottle)
        {
            ApplyHammer(bottle, () =>
            {
                bottle.TryCrush();
                return true;
            });
        }

        public void OnClick(Ice ice)
        {
            ApplyHammer(ice, () =>
            {
                ice.TryCrush();
                return true;
            });
        }

        public void OnClick(Yogurt yogurt)
        {
            ApplyHammer(yogurt, () =>
            {
                yogurt.TryCrush();
                return true;
            });
        }

        public void OnClick(Soil soil)
        {
            ApplyHammer(soil, () =>
            {
                soil.TryCrush();
                return true;
            });
        }

        public void OnClick(Grass grass)
        {
            ApplyHammer(grass, () =>
            {
                grass.TryCrush();
                return true;
            });
        }

        public void OnSwap(Juice juice, Side swapSide) { }
    }
}
