using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A bomb that, besides its own blast, launches rocketCount rockets; each flies to a slot of its own
	/// and hits only that slot.
	/// </summary>
	public class BombRocket : Bomb
	{
		/// <summary>
		/// Slots that a blast in progress already covers; rockets do not pick them.
		/// </summary>
		public static List<Slot> unavailableTargetSlots = new List<Slot>();
		/// <summary>
		/// Slots a tutorial keeps rockets away from; null when there are none.
		/// </summary>
		public static List<Slot> fueBlockedSlots;

		public int rocketCount = 1;

		public void Initialize(int power)
		{
			rocketCount = power;
		}

		protected override bool DoMatch()
		{
			return Launch(base.DoMatch);
		}

		protected override bool DoExplode()
		{
			return Launch(base.DoExplode);
		}

		protected override bool DoClear()
		{
			return Launch(base.DoClear);
		}

		/// <summary>
		/// Rockets leave only when the hit started the crush that uses up the bomb's last charge.
		/// </summary>
		bool Launch(System.Func<bool> hit)
		{
			var from = parentSlot;
			int charge = Charge;
			bool result = hit();
			if (charge > 0 && Charge == 0)
				LaunchRockets(from);
			return result;
		}

		void LaunchRockets(Slot from)
		{
			for (int i = 0; i < rocketCount; i++)
			{
				var target = PickTarget(from);
				if (!target)
					return;
				// The target stays locked until the rocket lands on it.
				target.locked = true;
				var rocket = ContentAssistant.Instance.GetItem<Rocket>(Constants.ROCKET);
				rocket.transform.position = _tr.position;
				rocket.MoveToSlot(target);
			}
		}

		/// <summary>
		/// A berry of a colour bottle's colour first, else any slot holding a chip that no blast, rocket or
		/// tutorial holds.
		/// </summary>
		Slot PickTarget(Slot from)
		{
			System.Predicate<Slot> free = s => s && s != from && s.GetChip() && !s.GetChip().destroing &&
				!s.locked && !s.waitChip && !unavailableTargetSlots.Contains(s) &&
				(fueBlockedSlots == null || !fueBlockedSlots.Contains(s));

			var bottles = FieldAssistant.Instance.GetItems<ColorBottle>();
			if (bottles != null)
			{
				foreach (var bottle in bottles)
				{
					var s = bottle ? bottle.GetSlotForBRocket() : null;
					if (free(s))
						return s;
				}
			}
			return FieldAssistant.Instance.GetRandomSlot(null, free);
		}
	}//EndOfclass
}//EndOfnamespace
