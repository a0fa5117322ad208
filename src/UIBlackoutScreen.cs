using UnityEngine;

/// <summary>
/// Dark screen laid over the garden behind the main screen's windows.
/// </summary>
public class UIBlackoutScreen : MonoBehaviour
{
}//EndOfclass
