using System;
using System.Collections;
using Core.InputModule.GameHandlers;
using DG.Tweening;
using Match3Engine.Core;
using Match3Engine.Core.Ability;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Base of every piece that sits in a slot. It keeps its id and slot, falls towards its slot, answers
	/// input through the visitor of its own type, and is listed in FieldAssistant.allChips while alive.
	/// </summary>
	public abstract class Chip : AbilityRoot, IAudioFX
	{
		public enum PowerupType
		{
			None,
			Bomb,
			Rainbow
		}

		/// <summary>
		/// Fall acceleration and top speed, in world units per second.
		/// </summary>
		const float FallAcceleration = 30f;
		const float FallMaxSpeed = 12f;
		/// <summary>
		/// Share of an impulse lost per second.
		/// </summary>
		const float ImpulseDamping = 10f;

		public int id;
		[HideInInspector] public Slot parentSlot;
		[HideInInspector] public int movementID;
		[HideInInspector] public bool matching;
		/// <summary>
		/// True while the chip moves towards its slot (falling); the session's gravity counter
		/// counts it meanwhile.
		/// </summary>
		[HideInInspector] public bool move;
		[HideInInspector] public bool destroing;
		[HideInInspector] public bool collapseToPowerup;
		[HideInInspector] public bool shuffled;
		[HideInInspector] public bool swapping;
		[HideInInspector] public bool isExplodeAnotherBomb;
		/// <summary>
		/// Reacts to a match next to it (the slot passes near matches only to friable chips); a piece
		/// that must ignore them clears it.
		/// </summary>
		public bool friable = true;
		public PowerupType powerup;
		public int collectId;
		/// <summary>
		/// When set and returning true, HideChip leaves the hiding to it.
		/// </summary>
		public Func<bool> onHide;

		public ArtRootComponent artRootComponent;
		[SerializeField] protected Animation _animation;
		[SerializeField] private TileAudioFXData _audioFXData;
		[SerializeField] private SpriteRenderer _highLightSp;

		protected Transform _tr;

		AbilityRoot _root;
		float _velocity;
		Vector3 _impulse;
		float _impulseTime;
		/// <summary>
		/// The slot the chip last rested in; landing in another one is a new movement.
		/// </summary>
		Slot _restSlot;
		bool _flashing;

		public TileAudioFXData AudioFXData
		{
			get { return _audioFXData; }
		}

		public override int X
		{
			get { return parentSlot ? parentSlot.x : -1; }
		}

		public override int Y
		{
			get { return parentSlot ? parentSlot.y : -1; }
		}

		public bool HasAnimatoion
		{
			get { return _animation != null; }
		}

		public bool AnimationIsPlaying
		{
			get { return _animation != null && _animation.isPlaying; }
		}

		protected virtual void Awake()
		{
			_tr = transform;
			if (_animation == null)
				_animation = GetComponent<Animation>();
			if (_audioFXData == null)
				_audioFXData = GetComponent<TileAudioFXData>();
			Register();
		}

		protected virtual void OnDestroy()
		{
			StopFalling();
			Unregister();
		}

		void Register()
		{
			if (FieldAssistant.HasInstance && !FieldAssistant.Instance.allChips.Contains(this))
				FieldAssistant.Instance.allChips.Add(this);
		}

		void Unregister()
		{
			if (FieldAssistant.HasInstance)
				FieldAssistant.Instance.allChips.Remove(this);
		}

		/// <summary>
		/// A pooled chip going back into its pool: off the board and out of the chip list.
		/// </summary>
		protected void PoolEnter()
		{
			ParentRemove();
			Unregister();
			ResetImpulse();
			StopFlashingAnim();
		}

		/// <summary>
		/// A pooled chip taken out of its pool: a fresh piece in the chip list.
		/// </summary>
		protected void PoolExit()
		{
			destroing = false;
			matching = false;
			collapseToPowerup = false;
			shuffled = false;
			swapping = false;
			isExplodeAnotherBomb = false;
			movementID = 0;
			_restSlot = null;
			Register();
		}

		#region Falling

		/// <summary>
		/// Moves the chip towards its slot with growing speed and lands exactly on it. Nothing moves while
		/// the session is paused or while the slot waits for an animation that carries the chip.
		/// </summary>
		protected virtual void Update()
		{
			if (!parentSlot || !SessionAssistant.HasInstance)
				return;
			var session = SessionAssistant.Instance;
			if (!session.isPlaying)
				return;
			if (parentSlot.waitChip)
			{
				_restSlot = parentSlot;
				return;
			}

			float dt = Time.deltaTime;
			if (_impulse != Vector3.zero && Time.time >= _impulseTime)
			{
				_tr.position += _impulse * dt;
				_impulse -= _impulse * Mathf.Min(1f, ImpulseDamping * dt);
				if (_impulse.magnitude < 0.05f)
					_impulse = Vector3.zero;
			}

			var target = parentSlot.transform.position;
			if (!move)
			{
				if (_tr.position == target)
				{
					_restSlot = parentSlot;
					return;
				}
				move = true;
				_velocity = 0f;
				session.Gravity(1);
			}

			_velocity = Mathf.Min(_velocity + FallAcceleration * dt, FallMaxSpeed);
			_tr.position = Vector3.MoveTowards(_tr.position, target, _velocity * dt);
			if (_tr.position == target)
				Land();
		}

		void Land()
		{
			if (_tr.parent == parentSlot.transform)
				_tr.localPosition = Vector3.zero;
			else
				_tr.position = parentSlot.transform.position;
			StopFalling();
			if (parentSlot != _restSlot)
			{
				_restSlot = parentSlot;
				movementID = SessionAssistant.Instance.GetMovementID();
				AudioAssistant.Instance.Shot(Constants.TILE_FALL_SOUND);
			}
		}

		void StopFalling()
		{
			if (!move)
				return;
			move = false;
			_velocity = 0f;
			if (SessionAssistant.HasInstance && SessionAssistant.Instance.gravity > 0)
				SessionAssistant.Instance.Gravity(-1);
		}

		/// <summary>
		/// Pushes the chip by force (units per second, dying away) after delay seconds; it then returns
		/// to its slot.
		/// </summary>
		public void AddImpulse(Vector3 force, float delay)
		{
			_impulse += force;
			_impulseTime = Time.time + delay;
		}

		public void ResetImpulse()
		{
			_impulse = Vector3.zero;
		}

		#endregion

		#region Life

		/// <summary>
		/// Takes the chip out of its slot (the slot becomes empty and tells its listeners); the chip stays
		/// in the scene.
		/// </summary>
		public void ParentRemove()
		{
			StopFalling();
			var slot = parentSlot;
			if (!slot)
				return;
			if (slot.GetChip() == this)
				slot.SetChip(null);
			parentSlot = null;
			if (slot.OnChipRemoved != null)
				slot.OnChipRemoved();
		}

		/// <summary>
		/// Removes the chip from the board and the scene.
		/// </summary>
		protected virtual void DestroyChip()
		{
			destroing = true;
			ParentRemove();
			Unregister();
			Destroy(gameObject);
		}

		/// <summary>
		/// Removes the chip from the board now and from the scene after delay seconds, so its last
		/// animation can play out.
		/// </summary>
		protected virtual void DestroyChip(float delay)
		{
			destroing = true;
			ParentRemove();
			Unregister();
			Destroy(gameObject, delay);
		}

		/// <summary>
		/// Silently removes the chip to make room for another piece: no collecting and no effects. A
		/// pooled chip goes back to its pool.
		/// </summary>
		public void HideChip()
		{
			if (onHide != null && onHide())
				return;
			destroing = true;
			ParentRemove();
			Unregister();
			if (FieldAssistant.HasInstance)
				FieldAssistant.Instance.RemoveCachedItem(this);
			var poolable = this as IUnityPoolable;
			if (poolable != null && poolable.DespawnAction != null)
				poolable.Despawn();
			else
				Destroy(gameObject);
		}

		#endregion

		#region Matching

		/// <summary>
		/// Can take part in a line: a real id, no match lock, at rest and not already being removed.
		/// </summary>
		public bool IsMatchable()
		{
			return id >= 0 && !LockMatch && !move && !matching && !destroing && !collapseToPowerup;
		}

		/// <summary>
		/// Worth of the chip in a solution: 1 for a plain chip, more for power-ups.
		/// </summary>
		public int GetPotencial()
		{
			switch (powerup)
			{
				case PowerupType.Bomb: return 7;
				case PowerupType.Rainbow: return 12;
				default: return 1;
			}
		}

		#endregion

		#region Animation

		public Animation GetAnimation()
		{
			return _animation;
		}

		/// <summary>
		/// Plays a clip, or queues it after the running one. With checkForPlaying the running clip is
		/// stopped first. Returns whether the clip started now.
		/// </summary>
		public bool PlayAnimation(string animName, bool queued = false, bool checkForPlaying = false)
		{
			if (_animation == null)
				return false;
			if (checkForPlaying && _animation.isPlaying)
				_animation.Stop();
			if (!queued)
				return _animation.Play(animName);
			_animation.PlayQueued(animName);
			return false;
		}

		/// <summary>
		/// Stops the animation; with a clip name the chip is left on that clip's last frame.
		/// </summary>
		public void StopAnimation(string animName = null)
		{
			if (_animation == null)
				return;
			_animation.Stop();
			if (!string.IsNullOrEmpty(animName) && _animation[animName])
			{
				_animation[animName].time = _animation[animName].length;
				_animation.Sample();
			}
		}

		/// <summary>
		/// Stops the animation and puts the art back to its rest pose.
		/// </summary>
		public void StopAnimAndReset()
		{
			StopFlashingAnim();
			StopAnimation();
			if (artRootComponent)
			{
				artRootComponent.transform.localPosition = Vector3.zero;
				artRootComponent.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Jumps the running clip to its end, so its last frame shows, and stops it.
		/// </summary>
		public void ForceFinishAnimation()
		{
			if (_animation == null)
				return;
			StopAnimation(Utils.GetCurrAnimationName(_animation));
		}

		/// <summary>
		/// Plays the hint clip over and over until the session's event count moves past eventCount or
		/// StopFlashingAnim is called.
		/// </summary>
		public void Flashing(int eventCount)
		{
			if (_flashing || destroing)
				return;
			StartCoroutine(FlashingRoutine(eventCount));
		}

		IEnumerator FlashingRoutine(int eventCount)
		{
			_flashing = true;
			while (_flashing && !destroing && SessionAssistant.Instance.EventCount == eventCount)
			{
				if (!_animation || !_animation.IsPlaying(Constants.CHIP_HINT_ANIM))
					PlayAnimation(Constants.CHIP_HINT_ANIM);
				yield return null;
			}
			StopFlashingAnim();
		}

		public void StopFlashingAnim()
		{
			if (!this || !_flashing)
				return;
			_flashing = false;
			if (_animation && _animation.IsPlaying(Constants.CHIP_HINT_ANIM))
				StopAnimation();
		}

		#endregion

		#region AbilityRoot

		public override AbilityRoot GetRoot()
		{
			return _root;
		}

		public override void SetRoot(AbilityRoot root)
		{
			_root = root;
		}

		public override int GetLayer()
		{
			return artRootComponent ? artRootComponent.GetOrderLayer() : Constants.DEFAULT_RENDER_LAYER_ORDER;
		}

		public override void SetLayer(int layer)
		{
			if (artRootComponent)
				artRootComponent.SetOrderLayer(layer);
		}

		protected override void DoFocused()
		{
		}

		protected override void DoUnocused()
		{
		}

		protected override bool DoMatch()
		{
			return false;
		}

		protected override bool DoExplode()
		{
			return false;
		}

		protected override bool DoMatchNear(int nearId)
		{
			return false;
		}

		protected override bool DoClear()
		{
			return false;
		}

		protected override void DoPressDown(IHandlerVisitor visitor)
		{
			visitor.OnPressDown(this);
		}

		protected override void DoPressUp(IHandlerVisitor visitor)
		{
			visitor.OnPressUp(this);
		}

		protected override void DoClick(IHandlerVisitor visitor)
		{
			visitor.OnClick(this);
		}

		protected override void DoSwap(IHandlerVisitor visitor, Side swapSide)
		{
			visitor.OnSwap(this, swapSide);
		}

		protected override void DoMove(IHandlerVisitor visitor, Vector3 position, Side side)
		{
		}

		public override void DoHighlight(bool status)
		{
			if (_highLightSp == null)
				return;
			if (!status) _highLightSp.DOFade(0f, 0.2f).SetDelay(0.1f);
			else _highLightSp.DOFade(0.7f, 0.05f);
		}

		#endregion
	}//EndOfclass
}//EndOfnamespace
