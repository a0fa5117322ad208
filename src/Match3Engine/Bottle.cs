using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A bottle of lady bugs that stands in its slot. Each hit (a match next to it, an explosion, a
	/// hammer) lets one lady bug fly to the goals; the last one breaks the bottle.
	/// </summary>
	public class Bottle : Chip
	{
		private int _capacity;
		private int _birth = -1;

		protected override void Awake()
		{
			base.Awake();
			if (FieldAssistant.HasInstance)
				FieldAssistant.Instance.CacheItem(this);
		}

		protected override void DestroyChip(float delay)
		{
			if (FieldAssistant.HasInstance)
				FieldAssistant.Instance.RemoveCachedItem(this);
			base.DestroyChip(delay);
		}

		public void Initialize(int capacity)
		{
			_capacity = capacity;
			// Hits from the event the bottle was made in do not count.
			_birth = SessionAssistant.Instance.EventCount;
		}

		/// <summary>
		/// One lady bug per session event at most.
		/// </summary>
		public void TryCrush()
		{
			if (_capacity <= 0 || _birth == SessionAssistant.Instance.EventCount)
				return;
			_birth = SessionAssistant.Instance.EventCount;
			_capacity--;

			PoolManager.Instance.BottleCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
			AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);

			var pos = _tr.position;
			SessionAssistant.logic.Collect(new CollectItemData
			{
				id = (int)ChipType.Ladybug,
				item = _tr,
				bornPos = pos,
				objGenerator = () => PoolManager.Instance.FlyLadybug_Pool.GetObject().Spawn(null, pos).gameObject
			});

			if (_capacity > 0)
			{
				PlayAnimation(Constants.BOTTLE_DAMAGE_ANIM, false, true);
				return;
			}

			PlayAnimation(Constants.CHIP_DESTROY_ANIM, false, true);
			SlotGravity.Reshading();
			var clip = _animation ? _animation.GetClip(Constants.CHIP_DESTROY_ANIM) : null;
			DestroyChip(clip ? clip.length : 0f);
		}

		protected override bool DoMatch()
		{
			return true;
		}

		protected override bool DoMatchNear(int nearId)
		{
			AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);
			TryCrush();
			return true;
		}

		protected override bool DoExplode()
		{
			TryCrush();
			return true;
		}

		/// <summary>
		/// A clear breaks the bottle at once, letting out one lady bug.
		/// </summary>
		protected override bool DoClear()
		{
			if (_capacity > 1)
				_capacity = 1;
			TryCrush();
			return true;
		}

		protected override void DoClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
		{
			visitor.OnClick(this);
		}
	}//EndOfclass
}//EndOfnamespace
