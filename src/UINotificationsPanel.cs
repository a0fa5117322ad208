using System.Linq;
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
		UpdateMailNotification();
	}

	public void OnMailRemoved(UIEventsMailsArgs args)
	{
		UpdateMailNotification();
	}

	/// <summary>
	/// The mail notice shows while the saved mailbox holds any mail.
	/// </summary>
	private void UpdateMailNotification()
	{
		if (_mailNotification != null)
			_mailNotification.SetActive(Assets.Scripts.Core.StorageController.Instance.SavesData.GetMailIds().Any());
	}
}//EndOfclass
