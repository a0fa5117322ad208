using System;

/// <summary>
/// Queued showing of a window: when its turn comes the window is looked up by name and handed to
/// onShow, which opens it; the queue waits until that window is closed again.
/// </summary>
public class ShowPopupGameEvent<T> : GameEvent where T : UIBaseWindow
{
	private readonly string _windowName;
	private readonly Action<T> _onShow;
	private T _window;

	public ShowPopupGameEvent(string windowName, Action<T> onShow, GameEventsPriority priority, string key = null)
	{
		_windowName = windowName;
		_onShow = onShow;
		Priority = priority;
		Key = key;
	}

	public override void Execute()
	{
		_window = UIMainController.Instance.GetWindow<T>(_windowName);
		if (_window != null && _onShow != null)
		{
			_onShow(_window);
		}
	}

	public override bool IsFinished()
	{
		return _window == null || !_window.IsWindowVisible();
	}
}//EndOfclass
