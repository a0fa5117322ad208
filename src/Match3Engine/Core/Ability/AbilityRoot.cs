/*
 * Holds a tile's stack of abilities, newest first, and routes game and input events to the top of
 * that stack, falling back to its own abstract Do* handlers when the stack is empty. Lock queries
 * combine the root's own flag with each stacked ability's flag, so one lock blocks the action for
 * the whole tile. AddAbility and RemoveAbility move focus between the old and new top and assign
 * layers so each new ability sits above the one beneath it. Subclasses provide the grid
 * coordinates, layering and concrete behaviour.
 */
using Core.InputModule.GameHandlers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Match3Engine.Core.Ability
{
    public abstract class AbilityRoot : MonoBehaviour, IAbility
	{
        [Header("AbilityRoot Properties")]
        [FormerlySerializedAs("lockSwap")]
		[SerializeField]
        private bool _lockSwap;
        [FormerlySerializedAs("lockDestroy")]
		[SerializeField]
        private bool _lockDestroy;
        [FormerlySerializedAs("lockGravity")]
		[SerializeField]
        private bool _lockGravity;
        [FormerlySerializedAs("lockMatch")]
		[SerializeField]
        private bool _lockMatch;
        [FormerlySerializedAs("lockReplace")]
		[SerializeField]
        private bool _lockReplace;
        [SerializeField]
        private bool _lockMatchNear;
        [SerializeField]
        private int _priority;

		/// <summary>
		/// Stored as MonoBehaviour and cast to IAbility on use; index 0 holds the most recently
		/// added ability, which receives forwarded events.
		/// </summary>
		readonly List<MonoBehaviour> _abilities = new List<MonoBehaviour>();

        #region Properties
        public abstract int X { get; }
        public abstract int Y { get; }

        public int Priority
        {
            get { return _priority; }
        }

        #region Properties-Locks
        /// <summary>
        /// Starts from the root's own flag, then the loop reads each ability's flag in order and
        /// stops as soon as one is true. Example: root false and abilities [false, true, false]
        /// give true after reading index 1. The setter changes only the root's own flag, so a lock
        /// held by an ability stays in force. The other five lock properties follow the same
        /// pattern.
        /// </summary>
        public bool LockDestroy
        {
            get
            {
                var locked = _lockDestroy;
                for (var i = 0; i < _abilities.Count && !locked; locked = ((IAbility)_abilities[i]).LockDestroy, i++)
                    ;
                return locked;
            }
            set { _lockDestroy = value; }
        }

        public bool LockGravity
        {
            get
            {
                var locked = _lockGravity;
                for (var i = 0; i < _abilities.Count && !locked; locked = ((IAbility)_abilities[i]).LockGravity, i++)
                    ;
                return locked;
            }
            set { _lockGravity = value; }
        }

        public bool LockMatch
        {
            get
            {
                var locked = _lockMatch;
                for (var i = 0; i < _abilities.Count && !locked; locked = ((IAbility)_abilities[i]).LockMatch, i++)
                    ;
                return locked;
            }
            set { _lockMatch = value; }
        }

        public bool LockMatchNear
        {
            get
            {
                var locked = _lockMatchNear;
                for (var i = 0; i < _abilities.Count && !locked; locked = ((IAbility)_abilities[i]).LockMatchNear, i++)
                    ;
                return locked;
            }
            set { _lockMatchNear = value; }
        }

        public bool LockReplace
        {
            get
            {
                var locked = _lockReplace;
                for (var i = 0; i < _abilities.Count && !locked; locked = ((IAbility)_abilities[i]).LockReplace, i++)
                    ;
                return locked;
            }
            set { _lockReplace = value; }
        }

        public bool LockSwap
        {
            get
            {
                var locked = _lockSwap;
                for (var i = 0; i < _abilities.Count && !locked; locked = ((IAbility)_abilities[i]).LockSwap, i++)
                    ;
                return locked;
            }
            set { _lockSwap = value; }
        }
        #endregion
        #endregion

	    /// <summary>
	    /// The current top, or the root itself when the stack is empty, loses focus and supplies
	    /// the base layer; the new ability goes to the front, gets this root, gains focus and is
	    /// layered one above. Example: root layer 3 gives the first ability 4 and the next one 5.
	    /// With setParent, the transform is reparented without keeping world position and reset to
	    /// the root's origin at unit scale.
	    /// </summary>
	    public void AddAbility<T>(T ability, bool setParent = true) where T : MonoBehaviour, IAbility
		{
			var layer = 0;
			if (0 < _abilities.Count)
			{
				var pre = (IAbility) _abilities[0];
				pre.OnUnfocused();
				layer = pre.GetLayer();
			}
			else
			{
				OnUnfocused();
				layer = GetLayer();
			}

			_abilities.Insert(0, ability);
			ability.SetRoot(this);
			ability.OnFocused();
			ability.SetLayer(layer + 1);

			if (setParent)
			{
                var tr = ability.transform;
                tr.SetParent(transform, false);
                tr.localPosition = Vector3.zero;
                tr.localScale = Vector3.one;
            }
		}

		/// <summary>
		/// The removed ability loses focus and is detached from its root and parent; focus then
		/// returns to the new top, or to the root when the stack is empty. Layers of the remaining
		/// abilities are left unchanged.
		/// </summary>
		public void RemoveAbility<T>(T ability) where T : MonoBehaviour, IAbility
		{
			ability.OnUnfocused();
			_abilities.Remove(ability);
			ability.SetRoot(null);

			ability.transform.SetParent(null);

			if (0 < _abilities.Count)
			{
				var cur = (IAbility)_abilities[0];
				cur.OnFocused();
			}
			else
			{
				OnFocused();
			}
		}

		/// <summary>
		/// Matches the exact runtime type only, so a subclass of T is not found; the loop stops at
		/// the first match, which is the newest such ability. The test through UnityEngine.Object
		/// uses Unity's own null comparison.
		/// </summary>
		public T GetAbility<T>() where T : MonoBehaviour, IAbility
		{
			var result = default(T);
			var t = typeof (T);
			for (int i = 0, l = _abilities.Count; i < l && (UnityEngine.Object)result == null; i++)
			{
				if (t == _abilities[i].GetType())
				{
					result = (T)_abilities[i];
				}
			}

			return result;
		}

		/// <summary>
		/// Entries that are not of type Ability appear as null in the returned array.
		/// </summary>
		public Ability[] GetAbilities()
		{
			return _abilities.Select(a => a as Ability).ToArray();
		}

        public IAbility[] GetIAbilities()
        {
            return _abilities.Select(a => a as IAbility).ToArray();
        }
        public Ability GetFirstAbility()
        {
            return GetAbilities().Length == 0 ? null : GetAbilities()[0];
        }
        /// <summary>
        /// Returns null when the stack is empty or the top ability is not a T; deeper abilities are
        /// not searched.
        /// </summary>
        public T GetFirstAbility<T>() where T : Ability
        {
            return GetAbilities().Length == 0 ? null
                : GetAbilities()[0] is T ? (T)GetAbilities()[0] : null;
        }

		#region IAbility
		public void OnFocused()
		{
			DoFocused();
		}

		public void OnUnfocused()
		{
			DoUnocused();
		}

		/// <summary>
		/// Only the top ability handles the event and its result is returned; the root's DoExplode
		/// runs only with an empty stack. OnMatch, OnMatchNear, OnClick, OnPressDown, OnPressUp,
		/// OnSwap and OnHighlight follow the same rule.
		/// </summary>
		public bool OnExplode()
		{
			var result = true;
			if (0 < _abilities.Count)
			{
				result = ((IAbility)_abilities[0]).OnExplode();
			}
			else
			{
				result = DoExplode();
			}

			return result;
		}

		public bool OnMatch()
		{
			var result = true;
			if (0 < _abilities.Count)
			{
				result = ((IAbility)_abilities[0]).OnMatch();
			}
			else
			{
				result = DoMatch();
			}

			return result;
		}

		public bool OnMatchNear(int nearId)
		{
			var result = true;
			if (0 < _abilities.Count)
			{
				result = ((IAbility)_abilities[0]).OnMatchNear(nearId);
			}
			else
			{
				result = DoMatchNear(nearId);
			}

			return result;	
		}

		/// <summary>
		/// The count is taken once before the loop, so the number of calls is fixed even if OnClear
		/// changes the list; each pass calls whichever ability is at the front. The root's DoClear
		/// then runs, its result is ignored, and true is returned.
		/// </summary>
		public bool OnClear()
		{
			for (int i = _abilities.Count, j = 0; j < i; j++)
			{
				((IAbility)_abilities[0]).OnClear();
			}
			DoClear();

			return true;
		}

        public void OnClick(IHandlerVisitor visitor)
        {
            if (0 < _abilities.Count)
            {
                ((IAbility)_abilities[0]).OnClick(visitor);
            }
            else
            {
                DoClick(visitor);
            }
        }

        /// <summary>
        /// Unlike the other events, moves always go to the root's own handler and are never
        /// forwarded to stacked abilities.
        /// </summary>
        public void OnMove(IHandlerVisitor visitor, Vector3 position, Side side)
        {
            DoMove(visitor, position, side);
        }

        public void OnPressDown(IHandlerVisitor visitor)
		{
			if (0 < _abilities.Count)
			{
				((IAbility)_abilities[0]).OnPressDown(visitor);
			}
			else
			{
				DoPressDown(visitor);
			}
		}

		public void OnPressUp(IHandlerVisitor visitor)
		{
			if (0 < _abilities.Count)
			{
				((IAbility)_abilities[0]).OnPressUp(visitor);
			}
			else
			{
				DoPressUp(visitor);
			}
		}

		public void OnSwap(IHandlerVisitor visitor, Side swapSide)
		{
			if (0 < _abilities.Count)
			{
				((IAbility)_abilities[0]).OnSwap(visitor, swapSide);
			}
			else
			{
				DoSwap(visitor, swapSide);
			}
		}

        public void OnHighlight(bool status)
        {
            if (0 < _abilities.Count)
            {
                ((IAbility)_abilities[0]).OnHighlight(status);
            }
            else
            {
                DoHighlight(status);
            }
        }

        #endregion

        public abstract AbilityRoot GetRoot();
		public abstract void SetRoot(AbilityRoot root);
		public abstract int GetLayer();
		public abstract void SetLayer(int layer);

		protected abstract bool DoMatch();
		protected abstract bool DoExplode();
		protected abstract bool DoMatchNear(int nearId);
		protected abstract bool DoClear();
        protected abstract void DoFocused();
        protected abstract void DoUnocused();

        protected abstract void DoPressDown(IHandlerVisitor visitor);
        protected abstract void DoPressUp(IHandlerVisitor visitor);
        protected abstract void DoClick(IHandlerVisitor visitor);
        protected abstract void DoSwap(IHandlerVisitor visitor, Side swapSide);
        protected abstract void DoMove(IHandlerVisitor visitor, Vector3 position, Side side);
        public abstract void DoHighlight(bool status);
    }
}
