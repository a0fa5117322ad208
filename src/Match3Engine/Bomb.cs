/*
 * A bomb chip blasts the board slots around it when crushed. TryCrush is the single entry point
 * for matches, explosions, clears and taps: it blocks re-entry, spends a charge and starts the
 * Crush coroutine. Crush gets a slot map from BoostManager, schedules each slot's explosion with a
 * distance-based delay, adds points and energy, and waits for the slowest slot. It then removes
 * the bomb or, if charge remains, returns it to idle. The _explosion flag, ExplosionMix and the
 * slot reservations in BombRocket's shared list are cleared at the end of Crush.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using DG.Tweening;
using Core.InputModule;
using Core.InputModule.GameHandlers;

namespace Match3Engine
{
	public class Bomb : Chip
	{
		/// <summary>
		/// Awake and the end of every Crush reset this to None. Any other value makes Crush,
		/// ShowCrushEffect and GetExplosionRadius use the mix paths instead of Radius.
		/// </summary>
		public BoostManager.ExplosionMixType ExplosionMix;

		/// <summary>
		/// Radius 0 is a line bomb whose direction comes from isHorExplosion; 1 to 4 are area
		/// blasts. Awake clamps the value again in case it was set outside the inspector range.
		/// </summary>
		[ Range( 0, 4 ) ] public int Radius;
		public MinMaxValueInt mixBombRange;

		public SpriteRenderer Sr;
		public Sprite defaultLook;
		public Sprite alternativeLook;
		/// <summary>
		/// Holds the session event count at creation. A non-forced TryCrush during that same event
		/// is refused, so the bomb does not go off in the event that spawned it.
		/// </summary>
		protected int _birth;
		/// <summary>
		/// Stays true while a Crush coroutine is running, so a second non-forced TryCrush returns
		/// false instead of starting another blast.
		/// </summary>
		bool _explosion;
		public int Energy = 2;
		/// <summary>
		/// Number of blasts left. TryCrush decrements it and marks the bomb for destruction at
		/// zero. For example, Charge 3 survives two blasts and is removed on the third.
		/// </summary>
		public int Charge = 1;

		public bool isHorExplosion;

		/// <summary>
		/// Only radius-0 bombs start with this set. It is cleared when the bomb fires, or after one
		/// direction flip caused by a chained blast.
		/// </summary>
		public bool canChangeLineExp;

		protected override void Awake()
		{
			base.Awake();

			if( !Sr ){
				Sr = GetComponentInChildren< SpriteRenderer >();
			}

			Radius = Mathf.Clamp( Radius, 0, 4 );
			ExplosionMix = BoostManager.ExplosionMixType.None;

			if( defaultLook != null ){
				Sr.sprite = defaultLook;
			}

			_birth = SessionAssistant.Instance.EventCount;

			canChangeLineExp = Radius == 0;

			StopAnimation();
			PlayAnimation( "Appear", false );
			PlayAnimation( "Idle", true );
		}

		protected override void DestroyChip()
		{
			matching = false;
			base.DestroyChip ();
		}

		public bool TryCrush( bool force = false )
		{
			if( !force )
			{
				if( _birth == SessionAssistant.Instance.EventCount ||
				    _explosion )
				{
					return false;
				}
			}

			if( !parentSlot ){
				Debug.LogError( "[Bomb.TryCrush] Bomb not in slot" );
				matching = false;
				_explosion = false;
				return false;
			}

			if( Radius == 0 ){
				canChangeLineExp = false;
			}
			
			// Multi-hit bombs only get destroyed once their charge runs out
			if( ( -- Charge ) <= 0 ){
				destroing = true;
			}

			matching = true;
			_explosion = true;

			// Paired with Animate(-1) at the end of Crush, so the session counts this blast as an
			// ongoing animation until every slot has resolved.
			SessionAssistant.Instance.Animate( 1 );

			StartCoroutine( Crush() );

			return true;
		}


		IEnumerator Crush()
		{
			if( Charge == 0 ){
				if( Radius == 0 ){
					PlayAnimation( "Destroy_Bomb_R0", false );
				}else{
					PlayAnimation( "Destroy", false );
				}
			}

			// Kept in a local because ParentRemove below detaches the chip from its slot, while
			// the slot is still needed after the waits.
			Slot _parentSlot = parentSlot;

			int sx = _parentSlot.x;
			int sy = _parentSlot.y;

			_parentSlot.TryDestroyGrass();

			// Holds this slot until the blast finishes; it is released after the maxDelay wait.
			_parentSlot.waitChip = true;

			if( Charge == 0 ){
				ParentRemove();
			}


			// Compute Map
			List< BoostManager.SlotDistance > slotList = new List<BoostManager.SlotDistance>();

			int points = 0;

			float maxDelay = 0;
			
			ShowCrushEffect();

			if( ExplosionMix == BoostManager.ExplosionMixType.None)
			{
				if(Radius <= 4){
					if(Radius == 0){
						BoostManager.Instance.GetExplosionMapForBombR0(sx, sy, isHorExplosion, slotList);
					}else{
						BoostManager.Instance.GetExplosionMapForBomb(sx, sy, Radius, slotList);
					}
				}

				for (int i = 0, ic = slotList.Count; i < ic; i++) {
					// A surviving multi-charge bomb must not explode its own slot.
					if (slotList[i].slot == _parentSlot && Charge > 0) continue;
					// Slots are reserved in the static list so that rockets do not target them
					// while this blast is resolving. They leave the list when Crush finishes.
					if (!BombRocket.unavailableTargetSlots.Contains(slotList[i].slot)) {
						if (!slotList[i].slot.GetFirstSlotAbility(true)) BombRocket.unavailableTargetSlots.Add(slotList[i].slot);
					}
					float ret = 0;
					bool conteinsBomb = false;
					ProcessSlotDistance(slotList[i], out ret, out conteinsBomb);
					// The longest scheduled slot delay decides how long the bomb waits before
					// releasing its slots.
					if (ret > maxDelay)	maxDelay = ret;
					if (!isExplodeAnotherBomb) isExplodeAnotherBomb = conteinsBomb;
				}

				// Plain bombs scale points by the logic's end multiplier, while mixes below use a
				// fixed 2.0.
				points = BoostManager.Instance.GetExplosionPoints(ExplosionMix, Radius, SessionAssistant.logic.EndTPointsMultiplier);
			
			}else{
				
				BoostManager.Instance.GetExplosionMapForMix(ExplosionMix, sx, sy, slotList);

				var horLineSlots = slotList.FindAll(x => x.explosionType == BoostManager.ExplosionType.HorLine);
				var verLineSlots = slotList.FindAll(x => x.explosionType == BoostManager.ExplosionType.VerLine);
				var radialSlots = slotList.FindAll(x => x.explosionType == BoostManager.ExplosionType.Radial);
				var diagonalSlots = slotList.FindAll(x => x.explosionType == BoostManager.ExplosionType.Diagonal);

				float preExpDelay = 0;
				float expInterval = 0.3f;

 				// Mix stages fire in the order radial, horizontal, vertical, diagonal. A 0.3 s
 				// wait is inserted only before a stage that follows a non-empty one, so empty
 				// groups add no pause.
 				if(radialSlots != null && radialSlots.Count > 0){
					for(int i = 0; i < radialSlots.Count; i++){
						float ret = ProcessExplosionSlot(radialSlots[i]);
						if (ret > maxDelay)	maxDelay = ret;
					}
					preExpDelay = expInterval;
 				}

 				if(horLineSlots != null && horLineSlots.Count > 0){
					if(preExpDelay > 0){
						yield return new WaitForSeconds(preExpDelay);
					}
					for(int i = 0; i < horLineSlots.Count; i++){
						float ret = ProcessExplosionSlot(horLineSlots[i]);
						if (ret > maxDelay)	maxDelay = ret;
					}
					preExpDelay = expInterval;
 				}

 				if(verLineSlots != null && verLineSlots.Count > 0){
 					if(preExpDelay > 0){
						yield return new WaitForSeconds(preExpDelay);
					}
					for(int i = 0; i < verLineSlots.Count; i++){
						float ret = ProcessExplosionSlot(verLineSlots[i]);
						if (ret > maxDelay)	maxDelay = ret;
					}
					preExpDelay = expInterval;
 				}

  				if(diagonalSlots != null && diagonalSlots.Count > 0){
					if(preExpDelay > 0){
						yield return new WaitForSeconds(preExpDelay);
					}
					for(int i = 0; i < diagonalSlots.Count; i++){
						float ret = ProcessExplosionSlot(diagonalSlots[i]);
						if (ret > maxDelay)	maxDelay = ret;
					}
 				}

				points = BoostManager.Instance.GetExplosionPoints( ExplosionMix, Radius, 2.0f );
			}

			// Shake size grows with radius: Radius 2 gives (3 + 2) * 0.9 = 4.5.
			AnimationAssistant.Instance.Explode( _tr.position, ( 3 + Radius ) * 0.9f, 15f, 0.2f );

			// Add points
			if( GameController.Instance.IsUserReadyForTournaments() ){
				
				FlyingElementAnimType animType = FlyingElementAnimType.M3UpThenTarget;

				// Chaining into another powerup gives 1.5x, truncated: 101 points become 151. With
				// X3 active as well, that becomes 453.
				if( isExplodeAnotherBomb &&
				    !SessionAssistant.logic.IsFinished )
				{
					points = (int)(points * 1.5f);
				}

				if(HUDController.Instance.GetEnergyBar().IsX3ScoreActive){
					points *= 3;
					animType = FlyingElementAnimType.M3UpThenTargetX3;
				}

				SessionAssistant.logic.AddTournamentPoints( points, _tr.position + new Vector3( 0, 0, 90.0f), animType );

				isExplodeAnotherBomb = false;

				// X3 is used up by the first bomb that scores while it is active.
				if(HUDController.Instance.GetEnergyBar().IsX3ScoreActive){
					HUDController.Instance.GetEnergyBar().IsX3ScoreActive = false;
				    UIMainController.Instance.GetWindow<UIMatch3Window>( "Match3Window" ).ProcessX3TPoints(points, 0.5f);
				}
			}
			
			// Cleared here too, so the chain flag does not carry over when the tournament branch
			// is skipped.
			isExplodeAnotherBomb = false;

			if(Energy > 0)
			{
				SessionAssistant.logic.CollectEnergy( Energy, this );
			}

			if( Charge == 0 ){
				// The result of Collect is ignored; the bomb is destroyed either way after the
				// wait.
				if( !SessionAssistant.logic.Collect(
					new CollectItemData(){
						id = id,
						item = _tr,
						bornPos = _tr.position,
						objGenerator = () => PoolManager.Instance.BombCollect_Pool.GetObject().Spawn( null, Vector3.down * 100f ).gameObject
					}
				)){

    			}

				// Waits until the last scheduled OnExplode has had its delay, then frees every
				// slot in the map before destroying the chip.
				yield return new WaitForSeconds( maxDelay );

				_parentSlot.waitChip = false;
				foreach( var slotData in slotList ){
					slotData.slot.waitChip = false;
				}

				DestroyChip();
			}else{
				yield return new WaitForSeconds( maxDelay );
				
				_parentSlot.waitChip = false;
				foreach( var slotData in slotList ){
					slotData.slot.waitChip = false;
				}

				// A surviving multi-charge bomb goes back to idle, and becomes matchable again,
				// with its alternative sprite if one is set.
				PlayAnimation( "Idle", false );

				matching = false;

				if(alternativeLook != null){
					Sr.sprite = alternativeLook;
				}
			}

			SessionAssistant.Instance.Animate( -1 );
			_explosion = false;
			ExplosionMix = BoostManager.ExplosionMixType.None;
			// Removes from the shared reserve list every slot that appears in this blast's map.
			BombRocket.unavailableTargetSlots.RemoveAll(s => slotList.Exists(d => d.slot == s));
		}

		/// <summary>
		/// Same per-slot step as the plain loop in Crush, including skipping its own slot while
		/// charge remains. It returns that slot's delay so the caller can track the maximum.
		/// </summary>
		private float ProcessExplosionSlot(BoostManager.SlotDistance slDist){
			if(slDist.slot == parentSlot && Charge > 0)
				return 0;
			
			float ret = 0;
			bool conteinsBomb = false;
			ProcessSlotDistance(slDist, out ret, out conteinsBomb);
			if (!isExplodeAnotherBomb) isExplodeAnotherBomb = conteinsBomb;
			
			return ret;
		}

		/// <summary>
		/// Delay grows linearly up to 0.15 s at the explosion radius, then 0.085 s per extra unit
		/// of distance. Example with Radius 2 (radius 3): distance 1.5 gives 0.5 * 0.15 = 0.075;
		/// distance 5 gives 0.15 + 2 * 0.085 = 0.32.
		/// </summary>
		protected void ProcessSlotDistance( BoostManager.SlotDistance s, out float maxDelay, out bool isExplodeAnotherBomb )
		{
			float explosionRadius = GetExplosionRadius();

			const float baseDelay = 0.15f;
			float distance = s.distance;
			float currentDelay = distance / explosionRadius;

			float expMult = (currentDelay > 1.0f) ? 0.085f : 1.0f;
			
			float delay = (currentDelay > 1.0f) 
			              ? (baseDelay + (distance - explosionRadius) * expMult) 
			              : (currentDelay * baseDelay);

			maxDelay = delay;

			Chip chip = s.slot.GetChip();
			// A chip counts as a chained powerup only if it has a powerup type and no blocking
			// ability on it.
			if( chip &&
			    chip.powerup != PowerupType.None &&
			    chip.GetFirstAbility() == null )
			{
				isExplodeAnotherBomb = true;
				chip.isExplodeAnotherBomb = true;
				
				if(chip is Bomb){
					var bomb = chip as Bomb;
					// When a radius-0 bomb hits another radius-0 bomb with the same orientation,
					// the target flips so the chain crosses. Its flag is then cleared, so it flips
					// at most once; rockets are excluded.
					if(!(this is BombRocket) && this.Radius == 0 && bomb.Radius == 0){
						if(this.isHorExplosion == bomb.isHorExplosion && bomb.canChangeLineExp){
							bomb.ChangeLineExplosion();
						}
						bomb.canChangeLineExp = false;
					}
				}
			}else{
				isExplodeAnotherBomb = false;
			}

			// OnExplode is called by name through Unity's Invoke after the computed delay.
			s.slot.Invoke( "OnExplode", delay );
			s.slot.waitChip = true;
		}

		/// <summary>
		/// Line mixes measure delays against radius 1. Every other case uses Radius + 1, so Radius
		/// 0 never divides by zero.
		/// </summary>
		int GetExplosionRadius()
		{
			switch( ExplosionMix )
			{
				case BoostManager.ExplosionMixType.R2x1_hor:
				case BoostManager.ExplosionMixType.R2x1_vert:
				case BoostManager.ExplosionMixType.R3x1_hor:
				case BoostManager.ExplosionMixType.R3x1_vert:
				case BoostManager.ExplosionMixType.R4x1_hor:
				case BoostManager.ExplosionMixType.R4x1_vert: return 1;
			}

			return Radius + 1;
		}

		/// <summary>
		/// Refuses while the session is not playing, the bomb is moving, or matching or gravity is
		/// active. Otherwise it explodes unless a swap lock or the slot's double-tap lock is set.
		/// </summary>
		public bool ActivatePowerup() {
			if( !SessionAssistant.Instance.isPlaying ){
				return false;
			}

			if( move ||
				SessionAssistant.Instance.matching > 0 ||
				SessionAssistant.Instance.gravity > 0 ){
				return false;
			}

			// Ignore double taps
			if( !LockSwap && !parentSlot.lockDoubleTap ){
				DoExplode();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Skips the play-state checks and fires unless the bomb is already being destroyed; it
		/// clears LockDestroy first.
		/// </summary>
		public void ActivatePowerupNow()
		{
			if(destroing) return;
			LockDestroy = false;
			DoExplode();
		}

		/// <summary>
		/// Toggles between horizontal and vertical, rotating the first render 90 degrees over 0.3
		/// s. The delayed path checks again that the object still exists and may still flip.
		/// </summary>
		public virtual void ChangeLineExplosion(float delay = 0){
			if(canChangeLineExp && ExplosionMix == BoostManager.ExplosionMixType.None){
				var renders = artRootComponent.GetRenders();
				if(renders.Length < 1) return;
				if(delay > 0){
					InvokeHelper.Invoke( () => {
						if(this != null && canChangeLineExp){
							isHorExplosion = !isHorExplosion;
							renders[0].transform.DOLocalRotate(isHorExplosion ? new Vector3Int(0,0,90) : Vector3Int.zero, 0.3f);
				        }
				    }, delay );
				}else{
					isHorExplosion = !isHorExplosion;
					renders[0].transform.DOLocalRotate(isHorExplosion ? new Vector3Int(0,0,90) : Vector3Int.zero, 0.3f);
				}
			}
		}

		/// <summary>
		/// Builds the same map Crush uses, without reserving slots or scheduling explosions.
		/// </summary>
		List<BoostManager.SlotDistance> GetExplosionMap(int sx, int sy){
			List< BoostManager.SlotDistance > slotList = new List<BoostManager.SlotDistance>();

			if( ExplosionMix == BoostManager.ExplosionMixType.None )
			{
				if(Radius <= 4){
					if(Radius == 0){
						BoostManager.Instance.GetExplosionMapForBombR0(sx, sy, isHorExplosion, slotList);
					}else{
						BoostManager.Instance.GetExplosionMapForBomb(sx, sy, Radius, slotList);
					}
				}
			}else{
				
				BoostManager.Instance.GetExplosionMapForMix(ExplosionMix, sx, sy, slotList);

			}
			return slotList;
		}

		protected override bool DoMatch()
		{
			TryCrush();

			return false;
		}

		protected override bool DoExplode()
		{
			TryCrush();

			return false;
		}

		/// <summary>
		/// Resets charge to 1 and forces the crush, so a clear always removes the bomb even if it
		/// had charges left.
		/// </summary>
		protected override bool DoClear()
		{
			Charge = 1;
			TryCrush( true );

			return true;
		}

		protected override void DoClick( IHandlerVisitor visitor )
		{
			// A click only counts when the chip sits exactly on its slot, not while it is falling
			// or sliding.
			if( !move &&
			    parentSlot.transform.position == _tr.position )
			{
				visitor.OnClick( this );
			}
		}

		protected override void DoSwap( IHandlerVisitor visitor, Side swapSide )
		{
			if( !move ){
				visitor.OnSwap( this, swapSide );
				AudioAssistant.Instance.Shot( AudioFXData.MoveClipName, 0 );
			}
		}

		public virtual void ShowCrushEffect(){
			if( ExplosionMix == BoostManager.ExplosionMixType.None )
			{
				if(Radius <= 4){
					if(Radius == 0){
						if(isHorExplosion){
							PoolManager.Instance.BombCrushEffect_Pools["r0line"].GetObject().Spawn(null, _tr.position);
						}
						else{
							PoolManager.Instance.BombCrushEffect_Pools["r0row"].GetObject().Spawn(null, _tr.position);
						}
					}else{
						// The effect pool is chosen by radius, for example "r3" for Radius 3.
						PoolManager.Instance.BombCrushEffect_Pools["r"+Radius].GetObject().Spawn(null, _tr.position);
					}
				}
			}else{
				PlayMixCrushEffects();
			}

			AudioAssistant.Instance.Shot( AudioFXData.CrushClipName, 0 );
		}

		private void PlayMixCrushEffects(){
			Vector3 pos = _tr.position;
			float part = 0.3f;
			switch( ExplosionMix ){
				case BoostManager.ExplosionMixType.R1x1:
					PlayLineExplosion(pos);
					PlayRowExplosion(pos);
				break;
				case BoostManager.ExplosionMixType.R2x2:
				case BoostManager.ExplosionMixType.R3x3:
				case BoostManager.ExplosionMixType.R4x4:
				case BoostManager.ExplosionMixType.R3x2_rad:
				case BoostManager.ExplosionMixType.R4x2_rad:
				case BoostManager.ExplosionMixType.R4x3_rad:
					// Radial mixes show the effect one size above the bomb's own radius.
					PoolManager.Instance.BombCrushEffect_Pools["r" + (Radius + 1)].GetObject().Spawn(null, pos);
				break;
				case BoostManager.ExplosionMixType.R2x1_hor:
				case BoostManager.ExplosionMixType.R2x1_vert:
					PoolManager.Instance.BombCrushEffect_Pools["r" + Radius].GetObject().Spawn(null, pos);
					// Staggered effects: the line appears at 0.3 s and the row at 0.6 s after the
					// base effect.
					InvokeHelper.Invoke(() => {PlayLineExplosion(pos);}, part);
					InvokeHelper.Invoke(() => {PlayRowExplosion(pos);}, part * 2);
				break;
				case BoostManager.ExplosionMixType.R3x1_hor:
				case BoostManager.ExplosionMixType.R3x1_vert:
					PlayLineExplosion(pos, 2);
					InvokeHelper.Invoke(() => {PlayRowExplosion(pos, 2);}, part - 0.05f);
				break;
				case BoostManager.ExplosionMixType.R4x1_hor:
				case BoostManager.ExplosionMixType.R4x1_vert:
					PlayLineExplosion(pos, 2);
					InvokeHelper.Invoke(() => {PlayRowExplosion(pos, 2);}, part - 0.05f);
					InvokeHelper.Invoke(() => {PoolManager.Instance.BombCrushEffect_Pools["diag"].GetObject().Spawn(null, pos);}, part * 2 - 0.05f);
				break;
			}
		}

		/// <summary>
		/// Spawns a centre line, then extra lines alternating above and below by one slot. With
		/// count 2: +SLOT_DISTANCE, then -SLOT_DISTANCE on y. Both extras sit one slot away; they
		/// do not step further out.
		/// </summary>
		private void PlayLineExplosion(Vector3 pos, int count = 0){
			PoolManager.Instance.BombCrushEffect_Pools["r0line"].GetObject().Spawn(null, pos);
			for(int i = 0; i < count; i++){
				PoolManager.Instance.BombCrushEffect_Pools["r0line"].GetObject().Spawn(null, pos + new Vector3(0, (i % 2 != 0) ? -Constants.SLOT_DISTANCE : Constants.SLOT_DISTANCE, 0));
			}
		}

		/// <summary>
		/// Same alternating pattern as PlayLineExplosion, but the offsets are on the x axis.
		/// </summary>
		private void PlayRowExplosion(Vector3 pos, int count = 0){
			PoolManager.Instance.BombCrushEffect_Pools["r0row"].GetObject().Spawn(null, pos);
			for(int i = 0; i < count; i++){
				PoolManager.Instance.BombCrushEffect_Pools["r0row"].GetObject().Spawn(null, pos + new Vector3((i % 2 != 0) ? -Constants.SLOT_DISTANCE : Constants.SLOT_DISTANCE, 0 , 0));
			}
		}
	}
}
