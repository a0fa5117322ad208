// Headless stand-in for MEC (More Effective Coroutines, namespace MovementEffects); the game names the namespace and calls none of its members.
namespace MovementEffects
{
    /// <summary>MEC's coroutine runner.</summary>
    public class Timing : UnityEngine.MonoBehaviour
    {
    }
}
