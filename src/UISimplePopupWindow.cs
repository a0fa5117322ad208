/// <summary>
/// A popup with a message that the player accepts or declines.
/// </summary>
public class UISimplePopupWindow : UIPopupWindow
{
	public void OnAcceptButtonClick()
	{
		CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted });
	}
}//EndOfclass
