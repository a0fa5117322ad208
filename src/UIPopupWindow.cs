using System;

/// <summary>
/// A window that reports its result: the callback given to OpenPopup is called once when the
/// popup closes, with the result given to CloseWindow(parameters), or Denied when it was just
/// closed.
/// </summary>
public class UIPopupWindow : UIBaseWindow
{
	private Action<PopupCallbackParameters> _callback;
	private PopupCallbackParameters _result;

	public void OpenPopup(Action<PopupCallbackParameters> callback)
	{
		_callback = callback;
		_result = null;
		OpenWindow();
	}

	public void CloseWindow(PopupCallbackParameters parameters)
	{
		_result = parameters;
		CloseWindow();
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
		var callback = _callback;
		var result = _result ?? new PopupCallbackParameters { CallbackType = PopupCallbackType.Denied };
		_callback = null;
		_result = null;
		if (callback != null)
		{
			callback(result);
		}
	}
}//EndOfclass
