/*
 * Handles slot selection for the swap booster. Pressing a swappable slot selects it and shows a
 * mask prefab chosen from how many neighbours it can swap with. Releasing it clears the selection
 * unless SelectMode keeps it. SwapRoutine waits for the session to be free and sets
 * AnimationAssistant.forceSwap until both the event and move counters change. It then increments
 * MovesCount, resets selection, consumes the booster and refreshes the HUD. SoftReset and
 * OnDisable clear the mask, the coroutine and the forced-swap flag.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	public class BoosterSwap : MonoBehaviour
    {
		public Slot SelectedSlot
		{
			get{ return _selectedSlot; }
			private set
			{
				// OnSelectSlot fires only on a real change, including a change to null.
				if (_selectedSlot != value)
				{
					_selectedSlot = value;

					if (OnSelectSlot != null)
						OnSelectSlot(_selectedSlot);
				}
			}
		}
		public Action<Slot> OnSelectSlot;

		/// <summary>
		/// Indices into the sides array filled by GetMaskId.
		/// </summary>
		private const int LEFT_SIDE = 0;
		private const int RIGHT_SIDE = 1;
		private const int TOP_SIDE = 2;
		private const int BOTTOM_SIDE = 3;

		public bool needMask = true;
		private Slot _selectedSlot;
		private UIImageMaskController _currentMask;
		private Coroutine _currSwapRoutine;
		public bool SelectMode;
		public bool LockIfSelected;
		private bool _selector;

		private void SoftReset()
		{
			if (_currentMask)
				Destroy(_currentMask.gameObject);

			SelectedSlot = null;

			if (_currSwapRoutine != null)
			{
				StopCoroutine(_currSwapRoutine);
				_currSwapRoutine = null;
			}

			_selector = false;
		}

		void OnEnable()
		{
		}

		void OnDisable()
		{
			if (AnimationAssistant.HasInstance)
				AnimationAssistant.Instance.forceSwap = false;
		}

		private void OnPressStartSlotHandler(Slot slot)
		{
			if (!enabled) return;

			// Only one selection at a time; presses are ignored while a slot is selected.
			if (SelectedSlot != null)
				return;

			if (!CheckSlotForSwap(slot))
				return;

			if (_currentMask)
				Destroy(_currentMask.gameObject);
			
			bool[] sides;
			int maskId = GetMaskId(slot, out sides);
			// maskId 0 means no neighbour can be swapped, so nothing is selected and no mask is
			// shown.
			if (maskId == 0)
				return;
			SelectedSlot = slot;
			
			if (needMask)
			{
				// The prefab path ends with the mask id, e.g. "SwapMask5" for a corner.
				GameObject maskPrefab = ResourceManager.GetResource<GameObject>("UI/Match3/SwapMask/SwapMask" + maskId);
				Vector3 UIPos = FieldCamera.Instance.camera.WorldToScreenPoint(slot.transform.position);
				// The mask fades from 0.5 to full opacity and shrinks from 1.2× to 1× the slot
				// scale over 0.4 s.
				_currentMask = CreateMask(maskPrefab, UIPos, 0.5f, 1f, GetScale() * 1.2f, GetScale(), 0.4f);
				SetupMask(_currentMask, maskId, sides);
			}
		}

		public virtual float GetScale()
		{
			// The scale is the screen distance from the world origin to (slotOffset, slotOffset,
			// slotOffset), divided by 202.5: a 405-pixel distance gives 2.
			var slotieScreenSize = FieldCamera.WorldToScreenPoint(Vector3.one * FieldAssistant.Instance.slotOffset);
			var slotScreenCenterPos = FieldCamera.WorldToScreenPoint(Vector3.zero);

			var slotSize = Vector3.Distance(slotieScreenSize, slotScreenCenterPos);
			var scale = slotSize / 202.5f;

			return scale;
		}

		private void OnPressEndSlotHandler(Slot slot)
		{
			if (!enabled) return;

			if (SelectedSlot == null || SelectedSlot != slot)
				return;

			// In SelectMode the first release turns _selector on and keeps the selection, and the
			// next release turns it off and clears it. With LockIfSelected, once _selector is on,
			// releases never clear it.
			if (SelectMode)
			{
				if (LockIfSelected)
				{
					if (_selector) return;
				}

				_selector = !_selector;

				if (_selector)
					return;
			}

			SelectedSlot = null;

			if (_currentMask)
				Destroy(_currentMask.gameObject);
		}

		private bool CheckSlotForSwap(Slot slot)
		{
			// A slot qualifies only if it exists, is not locked and holds a chip whose LockSwap is
			// false.
			return slot != null &&
				   FieldAssistant.Instance.IsSlotLocked(slot, false) == false &&
				   slot.GetChip() &&
				   (slot.GetChip() && slot.GetChip().LockSwap == false);
		}

		private int GetMaskId(Slot slot, out bool[] sides)
		{
			int freeSides = 0;
			sides = new bool[4];
			bool left = sides[LEFT_SIDE] = CheckSlotForSwap(slot.leftSlot);
			bool right = sides[RIGHT_SIDE] = CheckSlotForSwap(slot.rightSlot);
			bool top = sides[TOP_SIDE] = CheckSlotForSwap(slot.topSlot);
			bool bottom = sides[BOTTOM_SIDE] = CheckSlotForSwap(slot.bottomSlot);
			if (left)
				freeSides++;
			if (right)
				freeSides++;
			if (top)
				freeSides++;
			if (bottom)
				freeSides++;

			// Two free sides at a corner become id 5, while opposite pairs stay 2: left with top
			// gives 5, left with right gives 2.
			if (freeSides == 2)
			{
				if (left & top || top & right || bottom & right || bottom & left)
					freeSides = 5;
			}
			return freeSides;
		}

		/// <summary>
		/// Each mask prefab is drawn for one orientation, and the flip and mirror flags turn it to
		/// match the free sides; id 4 needs no change.
		/// </summary>
		private void SetupMask(UIImageMaskController mask, int maskId, bool[] sides)
		{
			if (maskId == 1)
			{
				if (sides[LEFT_SIDE])
				{
					mask.flipXY = true;
					mask.mirrorY = true;
				}
				else if (sides[RIGHT_SIDE])
				{
					mask.flipXY = true;
				}
				else if (sides[BOTTOM_SIDE])
				{
					mask.mirrorY = true;
				}
			}
			if (maskId == 2)
			{
				if (sides[LEFT_SIDE])
				{
					mask.flipXY = true;
				}
			}
			if (maskId == 3)
			{
				if (!sides[LEFT_SIDE])
				{
					mask.mirrorX = true;
				}
				else if (!sides[TOP_SIDE])
				{
					mask.flipXY = true;
				}
				else if (!sides[BOTTOM_SIDE])
				{
					mask.flipXY = true;
					mask.mirrorX = true;
				}
			}
			if (maskId == 5)
			{
				if (sides[RIGHT_SIDE] && sides[TOP_SIDE])
				{
					mask.mirrorX = true;
				}
				else if (sides[RIGHT_SIDE] && sides[BOTTOM_SIDE])
				{
					mask.mirrorX = true;
					mask.mirrorY = true;
				}
				else if (sides[LEFT_SIDE] && sides[BOTTOM_SIDE])
				{
					mask.mirrorY = true;
				}
			}
			mask.ApplyParams();
		}

		private UIImageMaskController CreateMask(GameObject prefab, Vector2 pos, float fromOpacity, float toOpacity, float fromScale, float toScale, float duration = 1f)
		{
			UIImageMaskController mask = Instantiate(prefab).GetComponent<UIImageMaskController>();
			mask.transform.SetParent(UIMainController.Instance.GetWindow("Match3Window").ContainerForPopups, false);
			mask.position = pos;
			mask.scale = Vector2.one * fromScale;
			mask.opacity = fromOpacity;

			// A tween starts only when its endpoints differ, and each step calls ApplyParams so
			// the change shows.
			if (fromOpacity != toOpacity)
			{
				DOTween.To(
					() => mask.opacity,
					(x) => 
					{
						mask.opacity = x;
						mask.ApplyParams();
					},
					toOpacity,
					duration
				);
			}
			if (fromScale != toScale)
			{
				DOTween.To(
					() => mask.scale.x,
					(x) =>
					{
						mask.scale.x = mask.scale.y = x;
						mask.ApplyParams();
					},
					toScale,
					duration
				);
			}

			return mask;
		}

		private IEnumerator SwapRoutine()
		{
			yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.Instance.CanIWait(), 0.1f));

			// Snapshots the counters so the loop below can detect the forced swap happening.
			int currentEventCount = SessionAssistant.Instance.EventCount;
			int currentMovesCount = SessionAssistant.Instance.MovesCount;

			AnimationAssistant.Instance.forceSwap = true;

			// The loop continues until both counters have changed.
			while (currentEventCount == SessionAssistant.Instance.EventCount
					|| currentMovesCount == SessionAssistant.Instance.MovesCount)
			{
				yield return 0;
			}

			AnimationAssistant.Instance.forceSwap = false;

			SessionAssistant.Instance.MovesCount += 1;

			SoftReset();

			// Analytics are recorded only when UseBooster succeeds, but the booster is deselected
			// either way.
			if(GameController.Instance.UseBooster(BoosterType.Swap))
				SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Swap);

			GameController.Instance.DeselectBooster(BoosterType.Swap);

			if (!SessionAssistant.logic.IsFirstMoveMaked)
				SessionAssistant.logic.ProcessFirstMove();

			HUDController.Instance.RefreshBoosterButtons();
		}
	}
}
