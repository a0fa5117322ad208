/*
 * Places a snail on a slot and delegates its behaviour to an IState<Snail>, starting with an
 * IdleState built from afterIdleDelay. Initialize copies delays and speed from level cell data and
 * records the moves count. TryMove acts once per new player move. Its coroutine waits through
 * Utils.WaitFor with CanIWait and 0.3, then lets the current state's FinishMove advance.
 * Explosions and boosters are passed on to the state. SetLocker adds or strengthens ice on a
 * slot's chip, and OnClear collects the snail as item 50 and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using Core.InputModule.GameHandlers;
using UnityEngine;
using Match3Engine.StatebleItem;
using Match3Engine.StatebleItem.SnailStates;

namespace Match3Engine
{
    public class Snail : Match3Engine.Core.Ability.Ability
    {
        [SerializeField] private Transform shellTr;

        /// <summary>
        /// Задержка после спауна улитки
        /// </summary>
        public int afterIdleDelay;

        /// <summary>
        /// Задержка до начала отсчёта ходов после того как улитка закроется на ключ
        /// </summary>
        public int afterLockingDelay;

        /// <summary>
        /// Задержка по ходам до атаки после того как улитка начнёт двигаться.
        /// </summary>
        public int afterMovingDelay;

        /// <summary>
        /// Количество ходов до заключения в панцирь
        /// </summary>
        public int sleepMoves;

        /// <summary>
        /// Количество секунд до сдвижения на 1 клейку
        /// </summary>
        public float movingSpeed;

        /// <summary>
        /// Current behaviour. It is replaced only through ChangeState, so the activate and
        /// deactivate hooks always run.
        /// </summary>
        private IState<Snail> _state;
        /// <summary>
        /// Moves count at Initialize or at the start of the last move. An equal count means no new
        /// move has happened since.
        /// </summary>
        private int _lastMovesCount;
        /// <summary>
        /// The state that last received an explosion. OnExplode uses it to pass each state at most
        /// one explosion.
        /// </summary>
        private IState<Snail> _explosionEventState;
        /// <summary>
        /// True while MoveRoutine runs, so overlapping TryMove calls do nothing.
        /// </summary>
        private bool _isWork;

        /// <summary>
        /// Static and shared by every snail. This class only removes entries from it, in OnClear.
        /// </summary>
        public static List<Slot> slotsWithSnails = new List<Slot>(); // like cache

        void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
        }

        void OnDestroy()
        {
            _explosionEventState = null;
            
            if (!FieldAssistant.HasInstance)
                return;
            FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public void CollectSnail()
        {
            if (SessionAssistant.logic != null)
            {
                // The shell transform is handed over as the collected item. When there is no
                // session logic, nothing is collected.
                SessionAssistant.logic.Collect(new CollectItemData {id = 50, item = shellTr, bornPos = transform.position, simple = false});
            }
        }

        public void Initialize(Match3Level.CellData data)
        {
            afterIdleDelay = data.afterIdleDelay;
            afterLockingDelay = data.afterLockingDelay;
            afterMovingDelay = data.afterMovingDelay;
            sleepMoves = data.sleepMoves;
            movingSpeed = data.movingSpeed;

            _lastMovesCount = SessionAssistant.Instance.MovesCount;

            ChangeState(new IdleState(afterIdleDelay));
        }

        public void TryMove()
        {
            // Example: MovesCount is 4 at Initialize, so calls are ignored until it reaches 5. The
            // first call at 5 starts the routine, and the routine records 5.
            if (_isWork || SessionAssistant.logic.IsFinished || _lastMovesCount == SessionAssistant.Instance.MovesCount)
                return;

            _isWork = true;
            StartCoroutine(MoveRoutine());
        }
        
        IEnumerator MoveRoutine()
        {
            _lastMovesCount = SessionAssistant.Instance.MovesCount;
            yield return Utils.WaitFor(SessionAssistant.Instance.CanIWait, 0.3f);

            _state.FinishMove(this);
            _isWork = false;
        }

        public bool CanTapSnail()
        {
            return _state is IdleState;
        }

        public void SetLocker( Slot slot )
        {
            // An empty slot gets nothing. Existing ice gains one power unless already at MaxPower.
            // A chip without ice gets new power-1 ice at layer 30, below the 40 that GetLayer
            // reports for the snail.
            if (slot.GetChip())
            {
                var ice = slot.GetChip().GetAbility<Ice>();

                if (ice)
                {
                    if (ice.power < ice.MaxPower)
                    {
                        ice.SetPower(ice.power + 1);
                    }
                }
                else
                {
                    FieldAssistant.Instance.SetIce(slot.GetChip(), 1);
                    slot.GetChip().GetAbility<Ice>().SetLayer(30);
                }
            }
        }

        /// <summary>
        /// The state must be non-null. On the first call there is no previous state to deactivate.
        /// </summary>
        public void ChangeState(IState<Snail> state)
        {
            if (_state != null)
                _state.OnDeactivate(this);

            _state = state;
            _state.OnActivate(this);
        }

        public override void OnFocused()
        {
            //NOP
        }

        public override void OnUnfocused()
        {
            //NOP
        }

        public override int GetLayer()
        {
            return 40;
        }

        public override void SetLayer(int layer)
        {
            //NOP
        }

        public override bool OnMatch()
        {
            return false;
        }

        public override bool OnExplode()
        {
            // Further explosions while the state is unchanged return true without reaching the
            // state. After a ChangeState, the next explosion is processed again.
            if (_explosionEventState != _state)
            {
                _explosionEventState = _state;

                return _state.ProcessExplodeIn(this);
            }

            return true;
        }

        public override bool OnMatchNear(int nearId)
        {
            return false;
        }

        /// <summary>
        /// The slot leaves the shared list and gravity is reshaded before the snail is collected,
        /// removed and destroyed. The method returns false, unlike Block, Ice, Soil and Stone.
        /// </summary>
        public override bool OnClear()
        {
            slotsWithSnails.Remove(GetSlot());
            SlotGravity.Reshading();
            
            CollectSnail();
            GetRoot().RemoveAbility<Snail>(this);
            Destroy(gameObject);
            return false;
        }

        public override void OnPressDown(IHandlerVisitor visitor)
        {
            ;
        }

        public override void OnPressUp(IHandlerVisitor visitor)
        {
            ;
        }

        public override void OnClick(IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }

        public override void OnSwap(IHandlerVisitor visitor, Side swapSide)
        {
            ;
        }

        public override void OnMove(IHandlerVisitor visitor, Vector3 position, Side side)
        {
            ;
        }

        public bool ProcessBooster(BoosterType booster)
        {
            return _state.ProcessBooster(this, booster);
        }

        /// <summary>
        /// Returns the clip length in seconds so callers can wait for the animation to finish.
        /// </summary>
        public float PlaySnailAnimation(string name)
        {
            _animation.Play(name);
            return _animation[name].length;
        }
    }
}
