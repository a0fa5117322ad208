using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Gravity of one slot: its chip drops into the empty slot below, or slides diagonally into an empty
	/// slot in shadow that nothing above can refill. Chips then move there by themselves (Chip.Update).
	/// A slot is in shadow when no birth slot feeds it straight down; Reshading recomputes that.
	/// </summary>
	public class SlotGravity : MonoBehaviour
	{
		public Slot slot;
		public bool shadow;

		static bool _reshade;

		public void Initialize(Slot s)
		{
			slot = s;
			var field = FieldAssistant.Instance;
			if (!field.allSlotGravities.Contains(this))
				field.allSlotGravities.Add(this);
			Reshading();
		}

		private void OnDestroy()
		{
			if (FieldAssistant.HasInstance)
				FieldAssistant.Instance.allSlotGravities.Remove(this);
		}

		/// <summary>
		/// Asks for the shadows to be recomputed. It happens before the next gravity step, so callers may
		/// ask just before the piece that blocked gravity leaves its slot.
		/// </summary>
		public static void Reshading()
		{
			_reshade = true;
		}

		/// <summary>
		/// Every slot is in shadow except those reached from a birth slot going straight down (and on
		/// through portals, and below whole water, which chips skip) until a wall, a gravity-locked slot or a
		/// gravity-locked chip.
		/// </summary>
		static void Reshade()
		{
			_reshade = false;
			var all = FieldAssistant.Instance.allSlotGravities;
			foreach (var sg in all)
				sg.shadow = true;
			foreach (var sg in all)
			{
				if (sg && sg.slot && sg.slot.hasBirthPoint)
					Light(sg.slot, all.Count);
			}
		}

		static void Light(Slot s, int limit)
		{
			for (; s && limit > 0; limit--)
			{
				var chip = s.GetChip();
				var sg = s.GetSlotGravity();
				var water = s.GetAbility<Water>();
				if (water && water.whole && !s.GetWall(Side.Bottom))
				{
					s = s.bottomSlot;
					continue;
				}
				if (!sg || !sg.shadow || s.LockGravity || (chip && chip.LockGravity))
					return;
				sg.shadow = false;
				var portal = s.GetSubstrate<Portal>();
				if (portal && portal.isInput && portal.Connected)
					Light(portal.Connected.slot, limit - 1);
				if (s.GetWall(Side.Bottom))
					return;
				s = s.bottomSlot;
			}
		}

		private void Update()
		{
			if (!slot || !SessionAssistant.HasInstance)
				return;
			if (_reshade)
				Reshade();
			var session = SessionAssistant.Instance;
			if (!session.isPlaying || !session.CanIGravity())
				return;
			GravityReaction();
		}

		void GravityReaction()
		{
			var chip = slot.GetChip();
			if (!chip || slot.waitChip || slot.locked || slot.LockGravity || chip.LockGravity ||
			    chip.destroing || chip.matching || chip.collapseToPowerup)
				return;

			var bottom = slot.bottomSlot;
			if (!slot.GetWall(Side.Bottom) && CanReceive(bottom))
			{
				MoveChip(chip, bottom);
				return;
			}

			bool left = CanSlide(Side.Left);
			bool right = CanSlide(Side.Right);
			if (left && right)
			{
				if (Random.value < 0.5f) right = false;
				else left = false;
			}
			if (left) MoveChip(chip, slot.bottomLeftSlot);
			else if (right) MoveChip(chip, slot.bottomRightSlot);
		}

		static bool CanReceive(Slot target)
		{
			return target && !target.GetChip() && !target.waitChip && !target.locked && !target.LockGravity;
		}

		/// <summary>
		/// Diagonally down towards side: the target must be empty, in shadow and not fed from above, and
		/// one of the two ways round the corner must be free of walls.
		/// </summary>
		bool CanSlide(Side side)
		{
			var target = side == Side.Left ? slot.bottomLeftSlot : slot.bottomRightSlot;
			if (!CanReceive(target) || !target.GetShadow() || target.GetChipShadow())
				return false;
			bool sideFirst = !slot.GetWall(side) && !target.GetWall(Side.Top);
			bool downFirst = !slot.GetWall(Side.Bottom) && !target.GetWall(Utils.MirrorSide(side));
			return sideFirst || downFirst;
		}

		void MoveChip(Chip chip, Slot target)
		{
			target.SetChip(chip);
			if (slot.OnChipRemoved != null)
				slot.OnChipRemoved();
		}
	}//EndOfclass
}//EndOfnamespace
