using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A window: created once, then opened and closed by showing and hiding its GameObject. A window
/// placed inside another window is its child; the parent hears about its opening and closing.
/// </summary>
public class UIBaseWindow : MonoBehaviour
{
	public enum WindowState
	{
		Closed,
		Opened
	}

	public string nameId;

	[SerializeField]
	private RectTransform _containerForPopups;

	private bool _created;
	private readonly List<UIBaseWindow> _childWindows = new List<UIBaseWindow>();

	public WindowState CurrentState { get; private set; }

	public UIBaseWindow ParentWindow { get; private set; }

	public RectTransform ContainerForPopups
	{
		get { return _containerForPopups != null ? _containerForPopups : GetComponent<RectTransform>(); }
	}

	/// <summary>
	/// Called by UIMainController when it registers the window: links it to the parent window
	/// and creates it.
	/// </summary>
	public void Initialize(UIBaseWindow parent)
	{
		ParentWindow = parent;
		if (parent != null && !parent._childWindows.Contains(this))
		{
			parent._childWindows.Add(this);
		}
		CurrentState = gameObject.activeSelf ? WindowState.Opened : WindowState.Closed;
		TryCreate();
	}

	private void TryCreate()
	{
		if (_created)
			return;
		_created = true;
		CreateWindow();
	}

	protected virtual void CreateWindow()
	{
	}

	public virtual void OpenWindow()
	{
		TryCreate();
		gameObject.SetActive(true);
		SetState(WindowState.Opened);
	}

	/// <summary>
	/// Opens the window as asked by a reminder when the flag is set; a plain window opens as usual.
	/// </summary>
	public virtual void OpenWindow(bool asReminder)
	{
		OpenWindow();
	}

	public virtual void CloseWindow()
	{
		gameObject.SetActive(false);
		SetState(WindowState.Closed);
	}

	private void SetState(WindowState state)
	{
		CurrentState = state;
		if (ParentWindow != null)
		{
			ParentWindow.OnChildWindowStateChanged(this);
		}
	}

	public void BringToTheForeground()
	{
		transform.SetAsLastSibling();
	}

	public bool IsWindowVisible()
	{
		return CurrentState == WindowState.Opened && gameObject.activeInHierarchy;
	}

	public bool IsAnyChildWindowOpened()
	{
		return _childWindows.Exists(w => w != null && w.CurrentState == WindowState.Opened);
	}

	/// <summary>
	/// Closes the open child windows, so the window shows its own default panel.
	/// </summary>
	public void SwitchChildWindow()
	{
		foreach (var w in _childWindows.ToArray())
		{
			if (w != null && w.CurrentState == WindowState.Opened)
			{
				w.CloseWindow();
			}
		}
	}

	public virtual void TryCloseWindowByEscapeButton()
	{
		CloseWindow();
	}

	public virtual void ReceiveUIEvents(UIEventsArgs args)
	{
	}

	public virtual void OnChildWindowStateChanged(UIBaseWindow w)
	{
	}

	public virtual RectTransform GetContainerForWindow(UIBaseWindow w)
	{
		return ContainerForPopups;
	}

	/// <summary>
	/// Places a copy of the prefab in this window as a child window, registered under the prefab's
	/// name, and opens it when asked.
	/// </summary>
	public UIBaseWindow AddChildPopupByPrefab(UIBaseWindow prefab, bool open)
	{
		var window = Instantiate(prefab);
		window.name = prefab.name;
		window.gameObject.SetActive(false);
		window.transform.SetParent(GetContainerForWindow(window), false);
		UIMainController.Instance.RegisterWindow(window, this);
		if (open)
		{
			window.OpenWindow();
		}
		return window;
	}
}//EndOfclass

/// <summary>
/// The window state under the name that element-style windows compare with.
/// </summary>
public static class UIElementState
{
	public const UIBaseWindow.WindowState Enabled = UIBaseWindow.WindowState.Opened;
}//EndOfclass
