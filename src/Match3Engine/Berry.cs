/*
 * A pooled berry chip that is crushed by a match, an explosion or a clear. The pool callbacks
 * reset its flags and keep FieldAssistant's allBerries list in step with active berries. TryCrush
 * marks the berry as destroying, detaches it from its slot and runs CrushFunction. That coroutine
 * either passes the berry to the session logic's Collect and despawns it at once, or plays a fade
 * or destroy animation first. Despawn returns it through DespawnAction when set, or destroys the
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

namespace Match3Engine
{
	public class Berry : Chip, IUnityPoolable
	{
		public Sprite[] sprites;

		public System.Action DespawnAction { get; set; }

		public void OnPoolEnter()
		{
			PoolEnter();

			matching = false;
			swapping = false;
			StopAnimation();
			// Removing here balances the Add in OnPoolExit, so allBerries lists only berries out
			// of the pool.
			FieldAssistant.Instance.allBerries.Remove(this);
		}

		public void OnPoolExit()
		{
			try
			{
				PoolExit();
				artRootComponent.transform.localPosition = Vector3.zero;
				artRootComponent.transform.localScale = Vector3.one;
				PlayAnimation("FadeIn");	
				FieldAssistant.Instance.allBerries.Add(this);
			}
			catch (Exception e)
			{
				// The log records which references were null; the exception itself is printed only
				// in debug mode.
				AppUtils.LogToUnityServerWithLevel(string.Format("[Berry.OnPoolExit] Nulls: _chip.artRoot:{0} _chip.animation:{1} FieldAssistant.main:{2}",
				artRootComponent == null, !HasAnimatoion, FieldAssistant.Instance == null));
				if (ResourceManager.GetGeneralSettings().DebugMode)
				{
					Debug.Log(e);
				}

			}
			
		}

		public Chip Spawn(Transform parent, Vector3 pos)
		{
			if(ResourceManager.GetGeneralSettings().DebugMode && _tr == null)
				Debug.LogError("transform of this object is null! I don't know how...");

			_tr.SetParent(parent, false);
			_tr.position = pos;

			return this;
		}

		public void Despawn()
		{
			if (DespawnAction != null)
				DespawnAction();
			else
			{
				Destroy(gameObject);
			}
		}

		public bool TryCrush()
		{
			// The destroing flag makes a repeated match, explode or clear return false without a
			// second crush.
			if (destroing)
				return false;

			destroing = true;

			ParentRemove();


			StartCoroutine(CrushFunction());
			return true;
		}

		IEnumerator CrushFunction()
		{
			matching = true;

			var logic = SessionAssistant.logic;
			// When Collect accepts the berry, it skips the destroy animation and effect: it plays
			// the crush sound and despawns immediately.
			if (logic.Collect(new CollectItemData
			{
				id = id,
				item = _tr,
				bornPos = _tr.position,
				idSign = "CollectChip_" + id
			}))
			{

				AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
				collapseToPowerup = false;
				matching = false;
				Despawn();
				yield break;
			}

			// collapseToPowerup picks a quiet fade instead of the destroy animation with its
			// effect.
			if (collapseToPowerup)
				yield return StartCoroutine(FadeChipRoutine());
			else
				yield return StartCoroutine(DestroyChipNowRoutine());

			yield break;
		}

		IEnumerator FadeChipRoutine()
		{

			PlayAnimation("FadeOut");
			matching = false;

			yield return new WaitWhile(() => AnimationIsPlaying);

			Despawn();
		}

		IEnumerator DestroyChipNowRoutine()
		{

			PlayAnimation("Destroy");

			AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);

			// An id up to 5 uses the effect pool at that index, 6 uses pool 6 and 10 uses pool 7;
			// any other id spawns no effect.
			if (id <= 5)
			{
				PoolManager.Instance.BerryCrushEffect_Pools[id].GetObject().Spawn(null,_tr.position);


			}
			else if (id == 6)
			{
				PoolManager.Instance.BerryCrushEffect_Pools[6].GetObject().Spawn(null, _tr.position);

			}
			else if (id == 10)
			{
				PoolManager.Instance.BerryCrushEffect_Pools[7].GetObject().Spawn(null, _tr.position);
			}

			// matching is cleared after 0.1 s, before the destroy animation finishes.
			yield return new WaitForSeconds(0.1f);

			matching = false;

			WaitWhile wait_anim = new WaitWhile(() => AnimationIsPlaying);

			yield return wait_anim;

			Despawn();
		}

		protected override bool DoMatch()
		{
			return TryCrush();
		}

		protected override bool DoExplode()
		{
			return TryCrush();
		}

		protected override bool DoClear()
		{
			return TryCrush();
		}

		/// <summary>
		/// Neighbouring matches leave the berry untouched but still report true.
		/// </summary>
		protected override bool DoMatchNear(int nearId)
		{
			return true;
		}

		GameObject IUnityPoolable.gameObject
		{
			get
			{
				return gameObject;
			}
		}
	}
}
