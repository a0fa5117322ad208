// Headless stand-in for MEC (More Effective Coroutines, namespace MovementEffects); the game names the namespace and calls none of its members.
namespace MovementEffects
{
    /// <summary>MEC's coroutine runner; nothing of it is called. A namespace with no type is not in the built library, so the game's using of MovementEffects needs one.</summary>
    public class Timing : UnityEngine.MonoBehaviour
    {
    }
}
