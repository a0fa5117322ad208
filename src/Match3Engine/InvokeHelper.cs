/*
 * Runs actions after a delay as coroutines on one hidden runner object that survives scene loads.
 * The runner is made again when missing, because Unity's null check also counts a destroyed object
 * as null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Calls an action after a delay, on a hidden scene object made on first use.
	/// </summary>
	public static class InvokeHelper
	{
		private class Runner : MonoBehaviour
		{
		}

		private static Runner _runner;

		private static Runner GetRunner()
		{
			if (_runner == null)
			{
				var go = new GameObject("InvokeHelper");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<Runner>();
			}
			return _runner;
		}

		public static void Invoke(Action action, float delay)
		{
			Invoke(action, new WaitForSeconds(delay));
		}

		public static void Invoke(Action action, WaitForSeconds wait)
		{
			GetRunner().StartCoroutine(InvokeRoutine(action, wait));
		}

		public static void Invoke<T>(Action<T> action, T arg, float delay)
		{
			// The argument is captured when Invoke is called, not when the action runs.
			Invoke(() => action(arg), delay);
		}

		private static IEnumerator InvokeRoutine(Action action, WaitForSeconds wait)
		{
			yield return wait;
			action();
		}
	}//EndOfclass
}//EndOfnamespace
