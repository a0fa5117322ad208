/*
 * Adds a lock to a chip with HP between 1 and the number of skin renderers, and shows one fewer
 * skin layer per hit. A match, an explosion, or a near match on a root chip with id 31 or 6 calls
 * Attack. Attack runs only during play and while no attack routine is running, guarded by
 * _processing. The routine spawns a crush effect and lowers HP. At zero it waits for the end of
 * the frame, then removes the ability and destroys the object. OnClear removes the lock
 * immediately whatever its HP.
 */
using System;
using UnityEngine;
using Core.InputModule.GameHandlers;

namespace Match3Engine.Abilities
{
	public class LockAbility : Match3Engine.Core.Ability.Ability
	{
		[SerializeField] private SpriteRenderer[] skinRenderer;

		public int HP { get; private set;}
		private bool _processing;
		
		/// <summary>
		/// Example with three renderers: power 3 sets HP 3 and enables all three, while power 0 or
		/// 4 throws.
		/// </summary>
		public void Initialize(int power)
		{
			if (0 < power)
			{
				if (power - 1 < skinRenderer.Length )
				{
					HP = power;
					SetSkin(HP - 1);
				}
				else{ 
					throw new ArgumentOutOfRangeException("Power must be < power sprites list.");
				}
			}
			else throw new ArgumentOutOfRangeException("Power must be > 0!");
	
			_processing = false;
		}
		
		public override void OnFocused()
		{
			;
		}

		public override void OnUnfocused()
		{
			;
		}

		public override int GetLayer()
		{
			return artRoot.GetOrderLayer();
		}

		public override void SetLayer(int layer)
		{
			artRoot.SetOrderLayer(layer);
		}	
		
		public override void OnPressDown(IHandlerVisitor visitor)
		{
		}

		public override void OnPressUp(IHandlerVisitor visitor)
		{
		}

		public override void OnClick(IHandlerVisitor visitor)
		{
			visitor.OnClick(this);
		}

		public override void OnSwap(IHandlerVisitor visitor, Side swapSide)
		{
			visitor.OnSwap(this, swapSide);
		}

		public override void OnMove(IHandlerVisitor visitor, Vector3 position, Side side)
		{
		}

		#region Gameflow modules handling
		
		public override bool OnMatch()
		{
			AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
			return Attack();
		}

		public override bool OnExplode()
		{
			return Attack();
		}
		
		public override bool OnMatchNear(int nearId)
		{
			var chip = GetRoot() as Chip;
			if (chip.id == 31 || chip.id == 6)
			{
				AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
				return Attack();
			}
			else
				return false;
		}
		
		#endregion
		
		public bool Attack()
		{
			if (!_processing && HP > 0 && SessionAssistant.Instance.IsPlaying)
			{
				// Stays true until AttackRoutine finishes, so further hits during the routine
				// return false and do no damage.
				_processing = !_processing;
				StartCoroutine(AttackRoutine());
				return true;
			}
			else
				return false;
		}

		private System.Collections.IEnumerator AttackRoutine()
		{
			PoolManager.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
			AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
			int nextHP = 0;
			
			// HP is decremented inside the condition. From 2 it becomes 1 and SetSkin(0) leaves
			// only the first renderer on. From 1 it becomes 0 and the lock is removed.
			if (nextHP < (HP -= 1))
			{
				SetSkin(HP - 1);
			}
			else
			{
				yield return new WaitForEndOfFrame();
				GetRoot().RemoveAbility<LockAbility>(this);
				Destroy(gameObject);
			}
			

			_processing = !_processing;
			

		}

		/// <summary>
		/// Enables every renderer whose index is at or below power and disables the rest. For
		/// example, power 1 shows indices 0 and 1.
		/// </summary>
		private void SetSkin(int power)
		{
	
			for (int i = 0; i < skinRenderer.Length; i++)
			{
				if(i <= power)
					skinRenderer[i].enabled = true;
				else
					skinRenderer[i].enabled = false;
			}
		}

		public override bool OnClear()
		{
			PoolManager.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
			AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
			GetRoot().RemoveAbility<LockAbility>(this);
			UnityEngine.Object.Destroy(gameObject);
			return true;
		}
	}	
	
}
