using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the UI windows. Windows are GameObjects under windowsRoot, found by their nameId or
/// GameObject name the first time they are asked for; a window inside another window is that
/// window's child.
/// </summary>
public class UIMainController : MonoSingleton<UIMainController>
{
	public Transform windowsRoot;

	[SerializeField]
	private Canvas _uiCanvas;

	[SerializeField]
	private GameObject _raycastBlocker;

	private readonly Dictionary<string, UIBaseWindow> _windows = new Dictionary<string, UIBaseWindow>();

	public static new bool HasInstance()
	{
		return Instance != null;
	}

	public Canvas GetUICanvas()
	{
		return _uiCanvas;
	}

	public Camera GetUICamera()
	{
		return _uiCanvas.worldCamera;
	}

	public void UnBlockRaycast()
	{
		if (_raycastBlocker != null)
		{
			_raycastBlocker.SetActive(false);
		}
	}

	/// <summary>
	/// The back key goes to the topmost open window: a popup closes, the main screen asks to quit.
	/// </summary>
	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
			return;
		var open = System.Array.FindAll(windowsRoot.GetComponentsInChildren<UIBaseWindow>(), w => w.CurrentState == UIBaseWindow.WindowState.Opened);
		if (open.Length > 0)
		{
			open[open.Length - 1].TryCloseWindowByEscapeButton();
		}
	}

	public void ShowQuitGameWindow()
	{
		GetWindow("QuitGame").OpenWindow();
	}

	public bool HasWindow(string name)
	{
		return FindWindow(name) != null;
	}

	public T GetWindow<T>(string name) where T : UIBaseWindow
	{
		return FindWindow(name) as T;
	}

	public UIBaseWindow GetWindow(string name)
	{
		return FindWindow(name);
	}

	private UIBaseWindow FindWindow(string name)
	{
		UIBaseWindow window;
		if (_windows.TryGetValue(name, out window) && window != null)
		{
			return window;
		}
		foreach (var w in windowsRoot.GetComponentsInChildren<UIBaseWindow>(true))
		{
			if (w.nameId == name || w.gameObject.name == name)
			{
				RegisterWindow(w);
				return w;
			}
		}
		return null;
	}

	private void RegisterWindow(UIBaseWindow window)
	{
		var parent = window.transform.parent != null ? window.transform.parent.GetComponentInParent<UIBaseWindow>(true) : null;
		RegisterWindow(window, parent);
	}

	public void RegisterWindow(UIBaseWindow window, UIBaseWindow parent)
	{
		var name = string.IsNullOrEmpty(window.nameId) ? window.gameObject.name : window.nameId;
		if (_windows.ContainsKey(name) && _windows[name] == window)
			return;
		_windows[name] = window;
		window.Initialize(parent);
	}

	/// <summary>
	/// Adds the window prefab to the parent window unless a window of that name is there already,
	/// and returns the name to ask for it by; null when there is no prefab.
	/// </summary>
	public string LoadWindowByPrefab(GameObject prefab, bool closed, UIBaseWindow parent)
	{
		if (prefab == null || prefab.GetComponent<UIBaseWindow>() == null)
			return null;
		if (!HasWindow(prefab.name))
		{
			parent.AddChildPopupByPrefab(prefab.GetComponent<UIBaseWindow>(), !closed);
		}
		return prefab.name;
	}

	/// <summary>
	/// Hands the event to every open window.
	/// </summary>
	public void NotifyActiveWindows(UIEventsArgs args)
	{
		foreach (var w in windowsRoot.GetComponentsInChildren<UIBaseWindow>(true))
		{
			RegisterWindow(w);
			if (w.CurrentState == UIBaseWindow.WindowState.Opened)
			{
				w.ReceiveUIEvents(args);
			}
		}
	}
}//EndOfclass
