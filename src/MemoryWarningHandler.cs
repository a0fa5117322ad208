/*
 * Lazily creates one persistent handler object that, on a memory warning, forces garbage
 * collection, unloads unused assets and reports the event.
 */
using System;
using UnityEngine;

public class MemoryWarningHandler : MonoBehaviour
{
    private static MemoryWarningHandler _instance;

    public static MemoryWarningHandler Instance
    {
        get
        {
            // First access builds a GameObject kept across scene loads and caches its component.
            if (_instance == null)
            {
                GameObject warningHandlerGameObject = new GameObject("MemoryWarningHandler");
                GameObject.DontDestroyOnLoad(warningHandlerGameObject);
                _instance = warningHandlerGameObject.AddComponent<MemoryWarningHandler>();
            }
            return _instance;
        }
    }

    public void ReceiveMemoryWarning(string msg)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("ReceiveMemoryMarning !!!");
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();
        // Analytics tracking is skipped when no instance exists.
        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackMemoryWarningReceived();
        }
    }
}
