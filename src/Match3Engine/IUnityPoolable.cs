using System;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A scene object that a UnityPool hands out and takes back; Despawn returns it through DespawnAction.
	/// </summary>
	public interface IUnityPoolable
	{
		GameObject gameObject { get; }
		Action DespawnAction { get; set; }
		void OnPoolEnter();
		void OnPoolExit();
		void Despawn();
	}//EndOfinterface
}//EndOfnamespace
