using UnityEngine;

/// <summary>
/// Bottom panel of the main screen with the hearts notice and the unread mail count.
/// </summary>
public class UINotificationsPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject _heartsNotification;

	[SerializeField]
	private GameObject _mailNotification;

	private int _mailsCount;

	/// <summary>
	/// The hearts notice shows while hearts are missing and can still be lost.
	/// </summary>
	public void UpdateHeartsNotifications()
	{
		var gc = GameController.Instance;
		if (_heartsNotification != null)
			_heartsNotification.SetActive(gc.CanSubstractHeart() && !gc.IsHeartsLimitReached());
	}

	public void OnMailAdded()
	{
		_mailsCount++;
		UpdateMailNotification();
	}

	public void OnMailRemoved(UIEventsMailsArgs args)
	{
		if (_mailsCount > 0)
			_mailsCount--;
		UpdateMailNotification();
	}

	private void UpdateMailNotification()
	{
		if (_mailNotification != null)
			_mailNotification.SetActive(_mailsCount > 0);
	}
}//EndOfclass
