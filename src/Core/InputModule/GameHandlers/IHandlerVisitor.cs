using Match3Engine;
using Match3Engine.Abilities;

namespace Core.InputModule.GameHandlers
{
    /// <summary>
    /// An input mode. Slots, chips and abilities call back the overload for their own type, so each
    /// mode decides what a press, click or swap on that piece does.
    /// </summary>
    public interface IHandlerVisitor
    {
        void OnActivate();
        void OnDeactivate();

        void OnPressDown(Slot slot);
        void OnPressDown(Chip chip);
        void OnPressUp(Slot slot);
        void OnPressUp(Chip chip);

        void OnClick(Slot slot);
        void OnClick(Chip chip);
        void OnClick(Bomb bomb);
        void OnClick(Rainbow rainbow);
        void OnClick(Nut nut);
        void OnClick(Juice juice);
        void OnClick(Turtle turtle);
        void OnClick(Ground ground);
        void OnClick(ColorBottle bottle);
        void OnClick(ColorBlock colorBlock);
        void OnClick(Bottle bottle);
        void OnClick(LockAbility locker);
        void OnClick(Stone stone);
        void OnClick(Block block);
        void OnClick(Ice ice);
        void OnClick(Yogurt yogurt);
        void OnClick(Grass grass);
        void OnClick(Soil soil);
        void OnClick(Snail snail);

        void OnSwap(Slot slot, Side swapSide);
        void OnSwap(Chip chip, Side swapSide);
        void OnSwap(Bomb bomb, Side swapSide);
        void OnSwap(Rainbow rainbow, Side swapSide);
        void OnSwap(LockAbility locker, Side swapSide);
        void OnSwap(Block block, Side swapSide);
        void OnSwap(Juice juice, Side swapSide);
    }
}
