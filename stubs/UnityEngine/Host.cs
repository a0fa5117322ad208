// Stand-in for Unity's engine (headless): the host's controls: configuration, frames, input and reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Drives the headless engine: a frame is a fixed step of 1/60 s of game time.</summary>
    public static class Host
    {
        internal static readonly List<Exception> s_Exceptions = new List<Exception>();
        static int s_Seed;

        /// <summary>When true, an exception in game code called by the engine is rethrown from Frame() instead of only logged.</summary>
        public static bool RethrowExceptions { get; set; }

        /// <summary>What Application.platform answers.</summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Sets Application.persistentDataPath (created if missing; PlayerPrefs.json lives there), seeds Random,
        /// and optionally points Resources.Load at another folder (default: "Resources" next to the running assembly).
        /// </summary>
        public static void Configure(string persistentDataPath, int seed, string resourcesRoot = null)
        {
            if (!string.IsNullOrEmpty(persistentDataPath))
            {
                Directory.CreateDirectory(persistentDataPath);
                Application.persistentDataPath = Path.GetFullPath(persistentDataPath);
            }
            s_Seed = seed;
            Random.InitState(seed);
            Resources.Root = resourcesRoot;
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// Runs one frame: input, Start for new behaviours, FixedUpdate, Update, coroutines waiting on
        /// null/WaitForSeconds/WaitWhile/WaitUntil/nested, Invoke timers, LateUpdate, end-of-frame coroutines,
        /// deferred Destroys, then advances Time by 1/60 s (times Time.timeScale) and Time.frameCount by one.
        /// </summary>
        public static void Frame()
        {
            Input.BeginFrame();
            Engine.RunDestroys(); // what the host's calls destroyed between frames is gone before the frame runs
            Engine.RunStarts();
            Engine.RunUpdates("FixedUpdate");
            Engine.RunUpdates("Update");
            Coroutine.RunUpdatePhase();
            Invoker.Run();
            Engine.RunUpdates("LateUpdate");
            Coroutine.RunEndOfFramePhase();
            Engine.RunDestroys();
            Time.Advance();
            Engine.s_FrameIndex++;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames covering <paramref name="seconds"/> of game time (at least one).</summary>
        public static void RunFor(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds * 60.0 - 1e-4));
            Frames(n);
        }

        /// <summary>Raised at the start of Reset(), before objects are destroyed, so other stand-ins can drop their state.</summary>
        public static event Action OnReset;

        /// <summary>Destroys every object and resets time, frames, input, timers, coroutines, resource cache and Random (to the configured seed).</summary>
        public static void Reset()
        {
            OnReset?.Invoke();
            Engine.ResetAll();
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Random.InitState(s_Seed);
            s_Exceptions.Clear();
            QuitRequested = false;
        }

        // ---- Input ----

        /// <summary>
        /// Queues the pointer (mouse button 0) at a screen position, pressed or not. Queued changes apply at the start
        /// of the following frames, one button change per frame, so GetMouseButtonDown/Up are each true for exactly one frame.
        /// </summary>
        public static void SetPointer(Vector3 screenPosition, bool pressed) => Input.QueuePointer(screenPosition, pressed);

        /// <summary>Queues a key press: GetKeyDown/GetKey true during the next frame, GetKeyUp the frame after.</summary>
        public static void PressKey(KeyCode key) => Input.QueueKey(key);

        // ---- Assets and messages ----

        /// <summary>The application quits: OnApplicationQuit to every live script.</summary>
        public static void Quit() => Engine.Broadcast("OnApplicationQuit");

        /// <summary>The application loses focus and goes to the background (false), or comes back (true): OnApplicationFocus and OnApplicationPause.</summary>
        public static void Focus(bool focus)
        {
            if (!focus) Engine.Broadcast("OnApplicationFocus", false);
            Engine.Broadcast("OnApplicationPause", !focus);
            if (focus) Engine.Broadcast("OnApplicationFocus", true);
        }

        /// <summary>Makes Resources.Load(path) return <paramref name="asset"/> (a prefab GameObject, a ScriptableObject, ...).</summary>
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        /// <summary>A native plugin's UnitySendMessage: calls the method by name, with the text, on the scripts of the live GameObject of that name; false when there is none.</summary>
        public static bool SendMessage(string gameObjectName, string methodName, string message)
        {
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go == null || go.name != gameObjectName || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Messages.Call(mb, methodName, false, message);
                return true;
            }
            return false;
        }
    }
}
