using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Lizards come out of their holes and climb one slot after every move. A lizard that reaches the
	/// top of its column has escaped: the level is failed until lizards are returned down.
	/// </summary>
	public class LizardMiniLogic : LevelMiniLogic
	{
		private List<MonoBehaviour> _lizards;
		private List<MonoBehaviour> _holes;
		private readonly HashSet<LizardHole> _usedHoles = new HashSet<LizardHole>();

		public bool IsFailed { get; private set; }

		public override void Initialize(Match3Level.FieldData fd)
		{
			base.Initialize(fd);
			_complete = true;
			IsFailed = false;
			_lizards = FieldAssistant.Instance.ForceCachedItemsList(typeof(Lizard));
			_holes = FieldAssistant.Instance.ForceCachedItemsList(typeof(LizardHole));
		}

		public void TryMoveLizards()
		{
			foreach (Lizard lizard in GetLizards())
			{
				var slot = lizard.parentSlot;
				if (slot && slot.topSlot && !lizard.matching && !lizard.destroing)
					lizard.MoveToSlot(slot.topSlot);
			}
			BornLizards();
			foreach (Lizard lizard in GetLizards())
			{
				if (lizard.parentSlot && !lizard.parentSlot.topSlot && !lizard.destroing)
					IsFailed = true;
			}
			if (IsFailed)
			{
				_complete = false;
				SessionAssistant.Instance.PauseSession();
				GetComponent<LevelFinishHandler>().OnLevelWasFailed();
			}
		}

		/// <summary>
		/// Moves every lizard "count" slots down; the level goes on when none is left at the top.
		/// </summary>
		public void MoveLizardsDown(int count)
		{
			for (int i = 0; i < count; i++)
			{
				foreach (Lizard lizard in GetLizards())
				{
					var slot = lizard.parentSlot;
					if (slot && slot.bottomSlot)
						lizard.MoveToSlot(slot.bottomSlot);
				}
			}
			IsFailed = false;
			foreach (Lizard lizard in GetLizards())
			{
				if (lizard.parentSlot && !lizard.parentSlot.topSlot)
					IsFailed = true;
			}
			_complete = !IsFailed;
		}

		/// <summary>
		/// A lizard that is hidden (its chip replaced) goes back into the ground, to come out of a hole
		/// again later.
		/// </summary>
		public void HideLizard(Lizard lizard)
		{
			lizard.onHide = null;
			lizard.HideChip();
		}

		/// <summary>
		/// Each free hole brings out a lizard while the lizards collected plus those on the field are
		/// short of the goal; a hole without "plus" brings out only one.
		/// </summary>
		private void BornLizards()
		{
			var data = SessionAssistant.logic.GetCollectingProgressData(15);
			int need = data != null ? data.need : _fieldData.lizardSettings.squidLevelTarget;
			int have = (data != null ? data.collectedNow : 0) + GetLizards().Count;
			foreach (LizardHole hole in _holes)
			{
				if (have >= need)
					break;
				if (!hole || (!hole.plus && _usedHoles.Contains(hole)))
					continue;
				var chip = hole.GetChip();
				if (chip is Lizard || !FieldAssistant.Instance.CanSetChip(hole.slot))
					continue;
				int color = !_usedHoles.Contains(hole) && hole.firstColor >= 0 ? hole.firstColor
					: hole.color >= 0 ? hole.color : ChipSet.GetRandomLizardId();
				if (chip)
					chip.HideChip();
				FieldAssistant.Instance.GetNewChip<Lizard>(Constants.LIZARD + color, hole.slot);
				_usedHoles.Add(hole);
				have++;
			}
		}

		private List<MonoBehaviour> GetLizards()
		{
			_lizards.RemoveAll(l => l == null || ((Lizard)l).destroing);
			return new List<MonoBehaviour>(_lizards);
		}

		public override void ResetAll()
		{
			base.ResetAll();
			IsFailed = false;
			_usedHoles.Clear();
		}
	}//EndOfclass
}//EndOfnamespace
