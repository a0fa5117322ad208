using System;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A pooled effect or flying object. Spawn places it; with a lifeTime above zero it goes back to
	/// its pool by itself after that time, otherwise it stays until Despawn.
	/// </summary>
	public class EffectBase : MonoBehaviour, IUnityPoolable
	{
		public float lifeTime;

		private bool _pooled;

		public Action DespawnAction { get; set; }

		public virtual void OnPoolEnter()
		{
			_pooled = true;
			CancelInvoke("Despawn");
		}

		public virtual void OnPoolExit()
		{
			_pooled = false;
		}

		public EffectBase Spawn(Transform parent, Vector3 pos)
		{
			transform.SetParent(parent, false);
			transform.position = pos;
			OnSpawn();
			var duration = GetActualDuration();
			if (duration > 0f)
				Invoke("Despawn", duration);
			return this;
		}

		protected virtual void OnSpawn()
		{
		}

		public virtual float GetActualDuration()
		{
			return lifeTime;
		}

		/// <summary>
		/// Back to the pool through DespawnAction, or destroyed when it came from no pool. A second
		/// call while it is back in its pool does nothing.
		/// </summary>
		public void Despawn()
		{
			if (_pooled)
				return;
			CancelInvoke("Despawn");
			if (DespawnAction != null)
				DespawnAction();
			else
				Destroy(gameObject);
		}
	}//EndOfclass
}//EndOfnamespace
