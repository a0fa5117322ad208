using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Turns every transporter ring one cell forward after each move: each chip rides to the next
	/// transporter of its ring.
	/// </summary>
	public class TransporterMiniLogic : LevelMiniLogic
	{
		public float moveDuration = 0.3f;

		public override void Initialize(Match3Level.FieldData fd)
		{
			base.Initialize(fd);
			_complete = true;
		}

		public void MoveTransporters()
		{
			foreach (var main in FieldAssistant.Instance.allTransporters)
			{
				if (main && main.Main)
					MoveRing(main);
			}
		}

		private void MoveRing(Transporter main)
		{
			var ring = new List<Transporter>();
			var t = main;
			do
			{
				ring.Add(t);
				t = t.Next;
			} while (t && t != main);

			var chips = new List<Chip>();
			foreach (var tr in ring)
			{
				var chip = tr.GetChip();
				// A ring waits while any of its chips is busy.
				if (chip && (chip.matching || chip.destroing || chip.move))
					return;
				chips.Add(chip);
			}

			var session = SessionAssistant.Instance;
			for (int i = 0; i < ring.Count; i++)
			{
				var slot = ring[i].Next.slot;
				slot.SetChip(chips[i]);
				if (!chips[i])
					continue;
				slot.waitChip = true;
				session.Animate(1);
				chips[i].transform.DOMove(slot.transform.position, moveDuration).OnComplete(() =>
				{
					slot.waitChip = false;
					session.Animate(-1);
				});
			}
		}
	}//EndOfclass
}//EndOfnamespace
