/*
 * Event part that opens its event window when asked with a matching invoker key. TestWindow checks
 * the key, the event's availability and its start state, then loads the prefab and opens the
 * window. It stores the window name for CloseWindow.
 */
using System.Collections.Generic;

using UnityEngine;

public class WindowEventPart : EventPart
{
    [SerializeField]
    private List<string> _invokerKeys;

    [SerializeField]
    private AssetBundleGameObject _window;

    private string _windowName;

    public override void OnInit()
    {
    }

    public bool TestWindow(UISpecialEventParams parameters = null)
    {
        // Null parameters, an unknown key, or an event that is unavailable or not started give
        // false without loading anything.
        if (parameters == null) return false;

        if (!_invokerKeys.Contains(parameters.invokerKey)) return false;
        if (!EventItem.IsAvailable()) return false;
        if (!EventItem.IsStarted()) return false;

        var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        _windowName = UIMainController.Instance.LoadWindowByPrefab(_window.GetSource(), true, gameWindow);

        if (_windowName != null)
        {
             var window = UIMainController.Instance.GetWindow<UISpecialEventWindow>(_windowName);
             window.OpenWindow(EventItem, parameters);

             return true;
        }
        
        return false;
    }

    public void CloseWindow()
    {
        // Uses the name stored by the last TestWindow call that got past its checks.
        var specialEventWindow = UIMainController.Instance.GetWindow<UISpecialEventWindow>(_windowName);
        specialEventWindow.CloseWindow();
    }
}
