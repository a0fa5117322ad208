/*
 * A badge component that asks the controller held by GameController.Instance to set its visibility
 * each time it is enabled. It also reports to the controller when the player views it. Key links
 * the badge to the notifier with the same key, or to the notifiers that name it as ParentKey.
 */
using TMPro;
using UnityEngine;

public class UINotification : MonoBehaviour
{
	[SerializeField]
	private string _notifierId;

	[SerializeField]
	private GameObject _notifierGameObject;

	[SerializeField]
	private TMP_Text _number;

	public string Key
	{
		get
		{
			return _notifierId;
		}
	}

	public void UpdateGameObject()
	{
		UINotificationsController notifications = GameController.Instance.UINotifications;
		// While the controller is missing, the badge keeps its current state.
		if (notifications != null)
		{
			notifications.UpdateNotifier(this);
		}
	}

	public void OnEnable()
	{
		UpdateGameObject();
	}

	public void Activate(bool activate, int value = 1)
	{
		if (_notifierGameObject)
		{
			_notifierGameObject.SetActive(activate);
		}
		if (activate && _number)
		{
			// Values above 1 show the count; 1, 0 or lower show "!", which is what a parent badge
			// activated with 0 shows.
			_number.text = value > 1 ? value.ToString() : "!";
		}
	}

	public void ViewNotifier()
	{
		UINotificationsController notifications = GameController.Instance.UINotifications;
		if (notifications != null)
		{
			notifications.ViewNotifier(this);
		}
	}
}
