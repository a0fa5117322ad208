using UnityEngine;

/// <summary>
/// The main screen's notice of a new or finished quest.
/// </summary>
public class UIQuestNotification : MonoBehaviour
{
}//EndOfclass
