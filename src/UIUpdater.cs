using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Calls an action at once and then once a second until stopped (used for countdown texts).
/// </summary>
public class UIUpdater : MonoBehaviour
{
	public float interval = 1f;

	private Action _action;
	private Coroutine _routine;

	public void StartUpdater(Action action)
	{
		StopUpdater();
		_action = action;
		_action();
		if (gameObject.activeInHierarchy)
		{
			_routine = StartCoroutine(UpdateRoutine());
		}
	}

	public void StopUpdater()
	{
		if (_routine != null)
		{
			StopCoroutine(_routine);
			_routine = null;
		}
		_action = null;
	}

	private void OnEnable()
	{
		if (_action != null && _routine == null)
		{
			_routine = StartCoroutine(UpdateRoutine());
		}
	}

	private void OnDisable()
	{
		_routine = null;
	}

	private IEnumerator UpdateRoutine()
	{
		while (_action != null)
		{
			yield return new WaitForSeconds(interval);
			if (_action != null)
				_action();
		}
	}
}//EndOfclass
