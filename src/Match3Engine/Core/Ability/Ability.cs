/*
 * Base component for one layer stacked on a tile. It keeps Inspector-set lock flags, id and
 * priority, and takes its grid position from the AbilityRoot it is attached to. Concrete
 * subclasses supply the reactions (match, explode, clear, input) that the root forwards to
 * whichever ability sits on top. The root must be set through SetRoot before X, Y or GetSlot are
 * read, because those read the root's coordinates. It also wraps a legacy Animation component and
 * a highlight sprite so subclasses can play clips and fade the highlight.
 */
using Core.InputModule.GameHandlers;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine.Core.Ability
{
    public abstract class Ability : MonoBehaviour, IAbility, IAudioFX
    {
        /// <summary>
        /// Set by AbilityRoot.AddAbility and cleared to null by RemoveAbility; X and Y read through
        /// it.
        /// </summary>
        private AbilityRoot _root;

        [Header("Ability Properties")]
        [SerializeField]
        protected bool _lockSwap;
        [SerializeField]
        protected bool _lockDestroy;
        [SerializeField]
        protected bool _lockGravity;
        [SerializeField]
        protected bool _lockMatch;
        [SerializeField]
        protected bool _lockReplace;
        [SerializeField]
        protected bool _lockMatchNear;
        [SerializeField]
        protected int _id;
        [SerializeField]
        protected int _priority;
        [SerializeField]
        protected Animation _animation;
        [SerializeField]
        private TileAudioFXData _audioFXData;
        [SerializeField]
        protected ArtRootVerticalGroup artRoot;
        [SerializeField] private SpriteRenderer _highLightSp;

        public abstract void OnFocused();
        public abstract void OnUnfocused();
        public abstract int GetLayer();
        public abstract void SetLayer(int layer);
        public abstract bool OnMatch();
        public abstract bool OnExplode();
        public abstract bool OnMatchNear(int nearId);
        public abstract bool OnClear();

        public abstract void OnPressDown(IHandlerVisitor visitor);
        public abstract void OnPressUp(IHandlerVisitor visitor);
        public abstract void OnClick(IHandlerVisitor visitor);
        public abstract void OnSwap(IHandlerVisitor visitor, Side swapSide);
        public abstract void OnMove(IHandlerVisitor visitor, Vector3 position, Side side);


        #region Properties
        public int X
        {
            get { return _root.X; }
        }

        public int Y
        {
            get { return _root.Y; }
        }

        #region Locks
        public bool LockSwap
        {
            get { return _lockSwap; }
            set { _lockSwap = value; }
        }
        public bool LockDestroy
        {
            get { return _lockDestroy; }
            set { _lockDestroy = value; }
        }
        public bool LockGravity
        {
            get { return _lockGravity; }
            set { _lockGravity = value; }
        }
        public bool LockMatch
        {
            get { return _lockMatch; }
            set { _lockMatch = value; }
        }
        public bool LockReplace
        {
            get { return _lockReplace; }
            set { _lockReplace = value; }
        }
        public bool LockMatchNear
        {
            get { return _lockMatchNear; }
            set { _lockMatchNear = value; }
        }
        #endregion

        public int Priority
        {
            get { return _priority; }
        }

        public int Id
        {
            get { return _id; }
        }
        #endregion

        public AbilityRoot GetRoot()
        {
            return _root;
        }

        public void SetRoot(AbilityRoot root)
        {
            _root = root;
        }

        /// <summary>
        /// Returns null when there is no FieldAssistant instance or the ability is not attached to
        /// a root; otherwise looks up the slot at the root's coordinates.
        /// </summary>
        public Slot GetSlot()
        {
            if(FieldAssistant.HasInstance && _root != null)
            {
                return FieldAssistant.Instance.GetSlot(X, Y);
            }

            return null;
        }

        
        public TileAudioFXData AudioFXData
        {
            get { return _audioFXData; }
        }

        /// <summary>
        /// With checkForPlaying set, any running clip is stopped first. Only the immediate path
        /// reports the result of Animation.Play; a queued clip always returns false, so the result
        /// cannot confirm a queued play.
        /// </summary>
        public bool PlayAnimation(string animName, bool queued = false, bool checkForPlaying = true)
        {
            if (checkForPlaying && _animation.isPlaying)
            {
                _animation.Stop();
            }
            if (!queued)
            {
                return _animation.Play(animName);
            }
            else
            {
                _animation.PlayQueued(animName);
            }

            return false;
        }

        /// <summary>
        /// Stops everything, then, if the named clip exists, sets its time to its length and
        /// samples once, so the object is left posed on the clip's last frame.
        /// </summary>
        public void StopAnimation(string animName = null)
        {
            _animation.Stop();
            if (!string.IsNullOrEmpty(animName) && _animation[animName])
            {
                _animation[animName].time = _animation[animName].length;
                _animation.Sample();
            }
        }

        /// <summary>
        /// A null or empty name asks whether any clip is playing; otherwise only the named clip is
        /// checked.
        /// </summary>
        public bool IsAnimationPlaying(string animName = null)
        {
            if (string.IsNullOrEmpty(animName))
            {
                return _animation.isPlaying;
            }
            else
            {
                return _animation.IsPlaying(animName);
            }
        }

        /// <summary>
        /// Turning off fades the highlight to transparent over 0.5 seconds after a 0.2 second
        /// delay; turning on sets full opacity at once with a zero-length tween.
        /// </summary>
        public virtual void OnHighlight(bool status)
        {
            if (!status) _highLightSp.DOFade(0f, 0.5f).SetDelay(0.2f);
            else _highLightSp.DOFade(1f, 0f);
        }
    }
}
