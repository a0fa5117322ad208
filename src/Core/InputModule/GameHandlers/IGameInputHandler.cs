using Match3Engine;
using UnityEngine;

namespace Core.InputModule.GameHandlers
{
    /// <summary>
    /// Something on the board that the pointer can hit; it hands each input event to the current visitor.
    /// </summary>
    public interface IGameInputHandler
    {
        void HandleDown(IHandlerVisitor visitor);
        void HandleUp(IHandlerVisitor visitor);
        void HandleClick(IHandlerVisitor visitor);
        void HandleSwap(IHandlerVisitor visitor, Side side);
        void HandleMove(IHandlerVisitor visitor, Vector3 position, Side side);
    }
}
