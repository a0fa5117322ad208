/*
 * A Chip that wraps a LiquidBottle component, forwards its ILiquidBottle state and cycles through
 * a list of target colors. Initialize sets capacity and speed, paints the first color and
 * subscribes to the bottle's OnFilled, OnProccesing and OnEmptied events. Reaching capacity plays
 * a sound, switches to the unfilling speed, schedules draining the whole capacity and sends a
 * collect item to the session logic. Once emptied, the bottle moves to the next color. After the
 * last color, DestroyRoutine unsubscribes, plays Destroy, reshades gravity and destroys the chip,
 * holding SessionAssistant.Animate up by one meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class ColorBottle : Chip, ILiquidBottle
    {
        #region Fields

        /// <summary>
        /// If left unassigned, Awake falls back to a LiquidBottle on the same GameObject.
        /// </summary>
        [SerializeField] private LiquidBottle bottleImpl;
        [SerializeField] public SpriteRenderer luquidRenderer;
        [SerializeField] public SpriteRenderer luquidTopRenderer;
        [SerializeField] public SpriteRenderer targetChipRenderer;
        [SerializeField] public SpriteRenderer tubuleRenderer;
        [SerializeField] public AnimationCurve luquidScaleCurve;
        /// <summary>
        /// The four enumeration arrays share the art index chosen in SetLiquidSkin. The two string
        /// arrays hold hex colors without the leading '#'.
        /// </summary>
        [SerializeField] private Sprite[] targetEnumeration;
        [SerializeField] private string[] liquidEnumeration;
        [SerializeField] private string[] liquidTopEnumeration;
        [SerializeField] private Sprite[] tubuleEnumeration;

        public bool destroyed;

        /// <summary>
        /// Float property on the liquid material that drives the visible fill level.
        /// </summary>
        private readonly string _filledParamName = "_Filled";

        #endregion

        /// <summary>
        /// Holds OUT_OF_RANGE_COLOR until Initialize; ItSameColor treats that value as matching
        /// nothing.
        /// </summary>
        public int TargetColor { get; private set; }

        #region Props ILiquidBottle

        public float ReservedCapacity { get { return bottleImpl.ReservedCapacity; } }
        public float FillingProgress { get { return bottleImpl.FillingProgress; } }
        public float FillingProgressLimit { get { return bottleImpl.FillingProgressLimit; } }

        public float Capacity { get { return bottleImpl.Capacity; } set { bottleImpl.Capacity = value; } }

        public bool Filled { get { return bottleImpl.Filled; } }

        public bool Emptied { get { return bottleImpl.Emptied; } }

        public bool FullReserve { get { return bottleImpl.FullReserve; } }

        public bool EmptyReserve { get { return bottleImpl.EmptyReserve; } }

        #endregion

        public bool IsProcessing() { return bottleImpl.Processing; }


        #region Privates

        private int[] _colorEnumeration;
        /// <summary>
        /// Position in _colorEnumeration; -1 until Initialize sets it to 0.
        /// </summary>
        private int _targetColorIndex;

        #endregion


        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            bottleImpl = bottleImpl ? bottleImpl : GetComponent<LiquidBottle>();
            _targetColorIndex = -1;

            TargetColor = Constants.OUT_OF_RANGE_COLOR;

            if (FieldAssistant.Instance)
                FieldAssistant.Instance.CacheItem(this);
        }

        protected override void DestroyChip()
        {
            if (FieldAssistant.Instance)
                FieldAssistant.Instance.RemoveCachedItem(this);
            base.DestroyChip();
        }

        #endregion

        /// <summary>
        /// data.colorEnumeration : Цвета, на которые переключается скорлупа при наполнении
        /// </summary>
        public void Initialize(Match3Level.ColorBottleData data)
        {
            // Handlers are added with += here and removed only in DestroyRoutine, so Initialize is
            // expected to run once per bottle.
            _colorEnumeration = data.colorEnumeration;
            Capacity = data.capacity;
            _targetColorIndex = 0;


            bottleImpl.ProccesSpeed = Constants.COLOR_BOTTLE_FILLING_SPEED;

            SetLiquidSkin(_targetColorIndex);

            // Even an empty bottle shows liquid, because SetFilled maps 0 to a 0.3 baseline.
            SetFilled(0f);

            bottleImpl.OnFilled += OnFilled;
            bottleImpl.OnProccesing += OnProccesing;
            bottleImpl.OnEmptied += OnEmptied;
        }

        public void ReserveCapacity(float amount)
        {
            bottleImpl.ReserveCapacity(amount);
        }
        public void FillIn(float amount)
        {
            bottleImpl.FillIn(amount);
        }

        #region Game Logic

        private void OnFilled(LiquidBottle bottle)
        {
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
            bottle.ProccesSpeed = Constants.COLOR_BOTTLE_UNFILLING_SPEED;
            // After 0.2 s the bottle receives a negative amount equal to Capacity, so it drains at
            // the unfilling speed until OnEmptied fires.
            InvokeHelper.Invoke(FillIn, -Capacity, 0.2f);

            var logic = SessionAssistant.logic;
            var collectData = new CollectItemData
            {
                id = 29,
                item = _tr,
                bornPos = _tr.position,
                objGenerator = delegate ()
                {
                      // The energy fly object is spawned at Vector3.down * 50, not at the bottle's
                      // position; bornPos above carries the bottle's position.
                      return PoolManager.Instance.FlyEnergy_Pool.GetObject().Spawn(null, (Vector3.down * 50)).gameObject;
                 }
            };

            logic.Collect(collectData);

        }
        private void OnProccesing(LiquidBottle bottle)
        {
            // The ratio is progress over capacity; for example, 3 of 6 gives 0.5.
            SetFilled(bottle.FillingProgress / bottle.Capacity);
        }
        private void OnEmptied(LiquidBottle bottle)
        {
            // Example with three colors: the first emptying moves to index 1, the second to 2, and
            // the third makes the index 3, which is not below the length, so the bottle is
            // destroyed.
            if (++_targetColorIndex < _colorEnumeration.Length)
            {
                bottle.ProccesSpeed = Constants.COLOR_BOTTLE_FILLING_SPEED;
                SetLiquidSkin(_targetColorIndex);
                // Passes the negated current reservation to the bottle before filling toward the
                // new color begins.
                ReserveCapacity(-ReservedCapacity);
            }
            else
            {
                // Sets the base Chip flag before the destroy coroutine starts; Animate(1) here is
                // matched by Animate(-1) at the end of DestroyRoutine.
                destroing = true;
                SessionAssistant.Instance.Animate(1);
                StartCoroutine(DestroyRoutine());
            }
        }

        private void SetFilled(float value)
        {
            // Maps 0..1 onto 0.3..1; for example, 0.5 becomes 0.65.
            value = 0.3f + (value * 0.7f);
            luquidRenderer.material.SetFloat(_filledParamName, value);

            float raiseY;
            {
                var localPos = luquidRenderer.transform.localPosition;
                var size = luquidRenderer.sprite.bounds.size;
                // The liquid sprite's bottom edge in local space, taking its local position as the
                // sprite's center.
                raiseY = localPos.y - (size.y * 0.5f);
            }

            // The top sprite sits at the bottom plus the filled fraction of the height, lowered by
            // 0.015. With height 1, bottom -0.5 and value 0.65, that gives 0.135.
            float topY = raiseY + luquidRenderer.sprite.bounds.size.y * value;
            luquidTopRenderer.transform.localPosition = new Vector3(luquidTopRenderer.transform.localPosition.x, topY - 0.015f, 0f);
        }

        private void SetLiquidSkin(int index)
        {
            TargetColor = _colorEnumeration[index];
            int artIndex = TargetColor;

            // Color 10 reuses art slot 6; every other color indexes the art arrays directly.
            if (artIndex == 10) artIndex = 6;

            targetChipRenderer.sprite = targetEnumeration[artIndex];
            tubuleRenderer.sprite = tubuleEnumeration[artIndex];

            Color color;
            // A string that fails to parse leaves the renderer's current color unchanged.
            if (ColorUtility.TryParseHtmlString("#" + liquidEnumeration[artIndex], out color))
                luquidRenderer.color = color;

            if (ColorUtility.TryParseHtmlString("#" + liquidTopEnumeration[artIndex], out color))
                luquidTopRenderer.color = color;
        }

        private IEnumerator DestroyRoutine()
        {
            #region Remove Listeners

            bottleImpl.OnFilled -= OnFilled;
            bottleImpl.OnProccesing -= OnProccesing;
            bottleImpl.OnEmptied -= OnEmptied;

            #endregion
            _animation.Play("Destroy");
            // The chip is not removed until the Destroy animation stops playing.
            yield return new WaitWhile(() => _animation.isPlaying);

            SlotGravity.Reshading();
            SessionAssistant.Instance.Animate(-1);

            DestroyChip();
        }

        #endregion
        protected override void DoClick(global::Core.InputModule.GameHandlers.IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }
        #region Chip

        protected override bool DoMatch() { return true; }
        protected override bool DoExplode() { return true; }
        protected override bool DoMatchNear(int nearId) { return false; }
        protected override bool DoClear() { return true; }
        #endregion Chip

        public int GetColorCounts() { return _colorEnumeration.Length; }

        public bool ItSameColor(int checkColor)
        {
            // A bottle that has not been initialized never matches any color.
            return TargetColor != Constants.OUT_OF_RANGE_COLOR && TargetColor == checkColor;
        }

        public Slot GetSlotForBRocket()
        {
            // Picks a random slot using two predicates: the slot holds a Berry, and its chip's id
            // equals the current TargetColor.
            return FieldAssistant.Instance.GetRandomSlot(
                s => s.GetChip<Berry>(), // is berry
                s => s.GetChip().id == TargetColor // need color
            );
        }
    }
}
