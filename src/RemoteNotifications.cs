using UnityEngine;

/// <summary>
/// Push notifications: the game asks the player for them until the player has said yes in the pushes popup; the
/// answer is kept on the device.
/// </summary>
public class RemoteNotifications : MonoSingleton<RemoteNotifications>
{
	private const string PushesEnabledKey = "PushesEnabled";

	public bool IsConfigurationRequired()
	{
		return PlayerPrefs.GetInt(PushesEnabledKey, 0) == 0;
	}

	public void OnPushesPopupCallback(PopupCallbackParameters parameters)
	{
		if (parameters.CallbackType != PopupCallbackType.Accepted)
			return;
		PlayerPrefs.SetInt(PushesEnabledKey, 1);
		PlayerPrefs.Save();
		Debug.Log("Push notifications enabled");
	}
}//EndOfclass
