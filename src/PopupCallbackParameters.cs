public enum PopupCallbackType
{
	Accepted,
	Denied
}

/// <summary>
/// The result a popup hands to the callback given to UIPopupWindow.OpenPopup.
/// </summary>
public class PopupCallbackParameters
{
	public PopupCallbackType CallbackType { get; set; }
	public object CustomData { get; set; }
}//EndOfclass
