using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Yogurt spreads: after a move in which no yogurt was cleared, one yogurt grows onto a
	/// neighbouring chip.
	/// </summary>
	public class YogurtMiniLogic : LevelMiniLogic
	{
		private List<MonoBehaviour> _yogurts;
		private int _lastCount;

		/// <summary>
		/// The honey (yogurt) pieces still on the field.
		/// </summary>
		public int HoneyCount { get { _yogurts.RemoveAll(y => y == null); return _yogurts.Count; } }

		public override void Initialize(Match3Level.FieldData fd)
		{
			base.Initialize(fd);
			_complete = true;
			_yogurts = FieldAssistant.Instance.ForceCachedItemsList(typeof(Yogurt));
			_lastCount = _yogurts.Count;
		}

		public void TryAddYogurt()
		{
			_yogurts.RemoveAll(y => y == null);
			// Once every yogurt is gone it no longer grows back.
			if (_yogurts.Count > 0 && _yogurts.Count >= _lastCount)
			{
				var targets = new List<Chip>();
				foreach (Yogurt yogurt in _yogurts)
				{
					foreach (var side in new[] { Side.Top, Side.Bottom, Side.Left, Side.Right })
					{
						var slot = FieldAssistant.Instance.GetSlot(yogurt.X + Utils.SideOffsetX(side), yogurt.Y + Utils.SideOffsetY(side));
						var chip = slot ? slot.GetChip() : null;
						if (chip && chip.powerup == Chip.PowerupType.None && chip.GetFirstAbility() == null
							&& !chip.matching && !chip.destroing && !targets.Contains(chip)
							&& FieldAssistant.Instance.CanReplaceChip(slot))
							targets.Add(chip);
					}
				}
				if (targets.Count > 0)
				{
					var target = targets[Random.Range(0, targets.Count)];
					FieldAssistant.Instance.GetNewAbility<Yogurt>("Yogurt", target).Initialize();
				}
			}
			_lastCount = _yogurts.Count;
		}

		public override void ResetAll()
		{
			base.ResetAll();
			_lastCount = 0;
		}
	}//EndOfclass
}//EndOfnamespace
