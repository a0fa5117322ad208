/*
 * An animal chip that walks along an ordered road of slots and collects a target animal when its
 * walk ends on one. InitializeRoad sorts and trims the road, then listens for the first remaining
 * slot to lose its chip; that event calls TryMoveByRoad, which starts the Move coroutine. Move
 * gathers the run of passable slots, reparents the animal to the last one and tweens it along
 * their positions while OnWaipointChanged picks a direction animation. OnMoveCompleted releases
 * the session counters, listens on the new first slot and may move again. _isWork and the
 * session's waiting counter bracket each move.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace Match3Engine
{
	public class Animal : Chip
	{
		public int animId;
		public bool isTarget;
		[SerializeField] private float moveSpeed = 1f;
		[SerializeField] private GameObject dogTarget;
		[SerializeField] private SkeletonAnimation dogAnimController;
		[SerializeField] [SpineAnimation] string[] dogAnims;

		public int currentRoadPosId = 1;
		public List<AnimalRoad> road;

		private bool _isWork;

		private string _currentDogAnimName;

		public void Initialize(int animId, bool isTarget)
		{
			this.animId = animId;
			this.isTarget = isTarget;
			// Target animals show dogTarget instead of the skeleton, and PlayDogAnim returns early
			// for them.
			dogAnimController.gameObject.SetActive(!isTarget);
			dogTarget.SetActive(isTarget);

			PlayDogAnim(dogAnims[0], true);
		}

		public void InitializeRoad()
		{
			// After sorting, the position is one past the lowest roadId: roadIds 3, 4, 5 give
			// currentRoadPosId 4 and leave entries 4 and 5, so the road needs at least two entries
			// here.
			road.Sort((AnimalRoad a, AnimalRoad b) => a.roadId.CompareTo(b.roadId));
			currentRoadPosId = road[0].roadId + 1;
			road.RemoveAll(x => x.roadId < currentRoadPosId);
			
			road[0].slot.OnChipRemoved += OnRoadChipRemoved;
		}

		private void OnRoadChipRemoved()
		{
			TryMoveByRoad();
		}

		public bool TryMoveByRoad()
		{
			// Targets never move, and _isWork keeps a second Move from starting while one runs.
			if (isTarget || _isWork)
				return false;

			_isWork = true;
			// This increment is undone either on the empty-path exit in Move or in
			// OnMoveCompleted.
			SessionAssistant.Instance.waiting += 1;
			StartCoroutine(Move());
			return true;
		}
		
		private Vector3[] _movePath;
		private IEnumerator Move()
		{
			while (!SessionAssistant.Instance.CanIWait())
				yield return 0;
			
			List<Slot> pathSlots = new List<Slot>();
			// Takes the leading run of slots with no ability whose chip is missing, matching or
			// being destroyed, or, after the first slot, is a target animal; the first slot that
			// fails ends the run.
			foreach (var roadToCollect in road)
			{
				if (roadToCollect.slot.GetFirstAbility() == null)
				{
					if (!roadToCollect.slot.GetChip() || roadToCollect.slot.GetChip().matching || roadToCollect.slot.GetChip().destroing ||
					    (pathSlots.Count > 0 && roadToCollect.slot.GetChip<Animal>() && roadToCollect.slot.GetChip<Animal>().isTarget))
					{
						pathSlots.Add(roadToCollect.slot);
						continue;
					}
				}
				break;
			}

			if (pathSlots.Count < 1)
			{
				SessionAssistant.Instance.waiting-=1;
				_isWork = false;
				yield break;
			}
				
			// The position advances by the slots walked, e.g. 4 + 3 = 7, which later trims the
			// road.
			currentRoadPosId = currentRoadPosId + pathSlots.Count;

			SessionAssistant.Instance.Animate(1);
			Animal target = null;
			
			if (pathSlots[pathSlots.Count - 1].GetChip<Animal>())
				target = pathSlots[pathSlots.Count - 1].GetChip<Animal>();

			// Position is saved and restored around SetChip so the tween starts from where the
			// animal stands.
			var netPos = _tr.position;
			pathSlots[pathSlots.Count - 1].SetChip(this);
			_tr.position = netPos ;

			_movePath = new Vector3[pathSlots.Count];

			for (int i = 0; i < pathSlots.Count; i++)
			{
				_movePath[i] = pathSlots[i].transform.position;
			}
				
			// Duration is waypoints / moveSpeed, e.g. 3 slots at moveSpeed 1.5 take 2 seconds.
			_tr.DOPath(_movePath, _movePath.Length / moveSpeed, PathType.Linear, PathMode.Full3D, 10).OnWaypointChange(OnWaipointChanged).OnComplete(
				() =>
				{
					if (target)
					{
						CollectTarget(target);
					}

					OnMoveCompleted();
				});
		}

		private void OnWaipointChanged(int index)
		{
			// Later waypoints take their direction from the previous waypoint; index 0 uses the
			// current position to the first waypoint.
			if (index != 0 && _movePath.Length > index)
			{
				int animIndex = GetAnimIndex(_movePath[index - 1], _movePath[index]);
				if(!dogAnims[animIndex].Equals(_currentDogAnimName))
					PlayDogAnim(dogAnims[animIndex], true);
			}
			else
			{
				PlayDogAnim(dogAnims[GetAnimIndex(_tr.position, _movePath[0])], true);
			}
		}

		/// <summary>
		/// Equal y means horizontal: 1 right, 2 left; otherwise 3 up, 4 down; index 0 is the idle
		/// loop, so dogAnims needs five entries.
		/// </summary>
		private int GetAnimIndex(Vector3 _prevPos, Vector3 _nextPos)
		{
			if (_prevPos.y == _nextPos.y)
				return _nextPos.x > _prevPos.x ? 1 : 2;

			return _nextPos.y > _prevPos.y ? 3 : 4;
		}

		private void CollectTarget(Animal target)
		{
			var logic = SessionAssistant.logic;
			logic.Collect(new CollectItemData
			{
				id = collectId,
				item = _tr,
				bornPos = _tr.position, 
				idSign = "CollectChip_"+ collectId
			});
			target.DestroyChip();
			DestroyChip();
		}

		private void OnMoveCompleted()
		{
			SessionAssistant.Instance.Animate(-1);
			
			SessionAssistant.Instance.waiting-=1;
			// Unsubscribe from the old first slot before trimming, then subscribe to the new first
			// slot if any road is left.
			road[0].slot.OnChipRemoved -= OnRoadChipRemoved;
			road.RemoveAll(x => x.roadId < currentRoadPosId);
			if (road.Count > 0)
				road[0].slot.OnChipRemoved += OnRoadChipRemoved;

			PlayDogAnim(dogAnims[0], true);
			_movePath = null;
			_isWork = false;

			// If the next road slot is already empty, movement continues right away instead of
			// waiting for a removal event.
			var relativeupSlot = parentSlot && road.Count > 0 ? road[0].slot : null;
			if (relativeupSlot && relativeupSlot.GetChip() == null)
			{
				TryMoveByRoad();
			}
		}

		/// <summary>
		/// Returns the animation's duration, 0 for targets and 1 when the name is not found.
		/// </summary>
		private float PlayDogAnim(string animName, bool loop = false)
		{
			if(isTarget)
				return 0;
			
			var result = dogAnimController.Skeleton.data.FindAnimation(animName);
			if (result != null)
			{
				_currentDogAnimName = animName;
				dogAnimController.AnimationState.SetAnimation(0, animName, loop);
				
				return result.duration;
			}

			return 1;
		}
	}
}
