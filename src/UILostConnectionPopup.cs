using System;

/// <summary>
/// Popup telling that the action needs a connection to the game server.
/// </summary>
public class UILostConnectionPopup : UIPopupWindow
{
	public void OpenPopupActionRequireNetwork(Action<PopupCallbackParameters> callback)
	{
		OpenPopup(callback);
	}
}//EndOfclass
