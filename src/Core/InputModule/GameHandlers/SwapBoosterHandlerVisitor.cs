/*
 * Handles input while the swap booster is selected. A press on a chip selects its slot, highlights
 * it and draws an overlay showing which neighbours can take part in a swap; a second press on
 * another slot either swaps toward it or cancels the booster. Swipes on chips, bombs, rainbows and
 * juice swap directly. Every swap is a forced swap through AnimationAssistant whose success
 * callback spends the booster, and success and most failures end in Close, which clears the
 * selection and returns input to the default visitor. The overlay shape comes from a five-bit
 * neighbour mask matched against patterns.
 */
using System;
using Match3Engine;
using Match3Engine.Abilities;
using UnityEngine;

namespace Core.InputModule.GameHandlers
{
    public class SwapBoosterHandlerVisitor : IHandlerVisitor
    {
        #region Fields

        private static SwapBoosterHandlerVisitor _instance;
        /// <summary>
        /// The slot picked by the first press; Select treats a non-null value as waiting for the
        /// second press, and Deselect clears it.
        /// </summary>
        private Slot _selectedSlot;
        /// <summary>
        /// Overlay created by ShowSwapMap and destroyed by HideSwapMap.
        /// </summary>
        private UIImageMaskController _moveMask;

        #endregion

        #region Constructor

        private SwapBoosterHandlerVisitor() { }

        public static SwapBoosterHandlerVisitor GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SwapBoosterHandlerVisitor();
            }

            return _instance;
        }

        #endregion

        #region Visitor

        public void OnActivate() { }

        public void OnDeactivate()
        {
            // Clears the highlight and overlay when another visitor replaces this one.
            Deselect();
        }

        public void OnPressDown(Slot slot) { }

        public void OnPressDown(Chip chip)
        {
            // While FUEController reports fueInProgress, presses select nothing.
            if (FUEController.fueInProgress)
                return;

            Select(chip.parentSlot);
        }

        public void OnPressUp(Slot slot) { }

        public void OnPressUp(Chip chip) { }

        public void OnClick(Slot slot) { }

        public void OnClick(Chip chip) { }

        public void OnClick(Transporter transporter) { }

        public void OnClick(Bomb bomb) { }

        public void OnClick(BombRocket bombRocket) { }

        public void OnClick(Rainbow rainbow) { }

        public void OnClick(LockAbility locker) { }

        public void OnClick(Stone stone) { }

        public void OnClick(ColorBottle bottle) { }

        public void OnClick(Snail snail) { }

        public void OnClick(Block block) { }

        public void OnClick(Turtle turtle) { }

        public void OnClick(Juice juice) { }

        public void OnClick(Nut nut) { }
        
        public void OnSwap(Slot slot, Side swapSide) { }

        public void OnSwap(Chip chip, Side swapSide)
        {
            // Chip, bomb, rainbow and juice swipes all reach Swap, which takes a Chip; swipes on
            // the other types are ignored.
            Swap(chip, swapSide);
        }

        public void OnSwap(Bomb bomb, Side swapSide)
        {
            Swap(bomb, swapSide);
        }

        public void OnSwap(Rainbow rainbow, Side swapSide)
        {
            Swap(rainbow, swapSide);
        }

        public void OnSwap(LockAbility locker, Side swapSide) { }

        public void OnSwap(Stone stone, Side swapSide) { }

        public void OnSwap(ColorBottle bottle, Side swapSide) { }

        public void OnSwap(Snail snail, Side swapSide) { }

        public void OnSwap(Block block, Side swapSide) { }

        public void OnSwap(Juice juice, Side swapSide)
        {
            Swap(juice, swapSide);
        }

        #endregion

        private void Swap(Chip chip, Side swapSide)
        {
            // forceSwap is set before the swap begins and only cleared in OnSwap, which runs after
            // success or after a failure outside FUE.
            AnimationAssistant.Instance.forceSwap = true;
            AnimationAssistant.Instance.SwapChipTo(chip, swapSide, OnSuccessSwap, OnFailSwap);
        }

        private void OnSuccessSwap()
        {
            // The booster is only spent after a successful swap; analytics are sent only when
            // UseBooster returns true.
            if (GameController.Instance.UseBooster(BoosterType.Swap))
            {
                SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Swap);
            }

            OnSwap();

            // The movement-changed notice is sent for successful swaps only.
            SessionAssistant.logic.MovementIDChanged();
        }

        private void OnFailSwap()
        {
            // During FUE a failed swap returns here, leaving forceSwap set and the selection and
            // booster in place.
            if (FUEController.fueInProgress)
                return;
            
            OnSwap();
        }

        private void OnSwap()
        {
            AnimationAssistant.Instance.forceSwap = false;
            
            Close();    
        }

        /// <summary>
        /// Every way out of the booster passes here, both after swaps and when no swap shape
        /// exists, so deselecting the booster and restoring the default visitor happen together.
        /// </summary>
        private void Close()
        {
            Deselect();

            GameController.Instance.DeselectBooster(BoosterType.Swap);
            HUDController.Instance.RefreshBoosterButtons();
            ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
        }

        private void Select(Slot slot)
        {
            // Pressing the selected slot again does nothing and keeps the selection.
            if (_selectedSlot != null && slot == _selectedSlot)
                return;

            // второе касание
            if (_selectedSlot)
            {
                var side = Utils.GetSwapSideBySlot(_selectedSlot, slot);
                // A result of Side.Center closes the booster instead of swapping; any other side
                // swaps the first slot's chip toward that side.
                if(side != Side.Center)
                {
                    // The selection is not cleared here; it is cleared when a swap callback
                    // reaches Close.
                    Swap(_selectedSlot.GetChip(), side);
                }
                else
                {
                    Close();
                }

                return;
            }

            _selectedSlot = slot;
            _selectedSlot.ShowSelection();
            // ShowSwapMap may call Close at once, so a slot with no swappable shape deselects the
            // booster on its first press.
            ShowSwapMap(_selectedSlot);
        }

        private void Deselect()
        {
            if (_selectedSlot != null)
            {
                _selectedSlot.HideSelection();
                _selectedSlot = null;
            }

            HideSwapMap();
        }

        private void ShowSwapMap(Slot centerSlot)
        {
            // A zero mask means the centre slot itself cannot swap; that, or a mask matching no
            // pattern, closes the booster instead of showing the overlay.
            var slotMask = GetSlotMask(centerSlot);
            MaskSettings settings;
            if(slotMask > SlotMask.Empty && CheckPatternForMask(slotMask, out settings))
            {
                var centerScreenPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
                // The overlay is centred on the slot's screen position and sized from GetScale, so
                // it matches the on-screen slot spacing.
                _moveMask = UIImageMaskController.Create(settings.name, centerScreenPos, 0.5f, 1f, GetScale() * 1.2f, GetScale(), 0.4f);
				// SetDirection orients the shared shape for the matched pattern.
				SetDirection(_moveMask, settings.pattern);
            }
            else
            {
				Close();
				ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
            }
        }

        private void HideSwapMap()
        {
            if (_moveMask != null)
                UnityEngine.Object.Destroy(_moveMask.gameObject);
        }

        #region Mask settings

        /// <summary>
        /// Pairs an overlay shape name with the exact pattern that matched, which SetDirection
        /// later uses to orient the shape.
        /// </summary>
        private struct MaskSettings
        {
            public string name;
            public byte pattern;

            public MaskSettings(string maskName, byte maskPattern)
            {
                name = maskName;
                pattern = maskPattern;
            }
        }

        /// <summary>
        /// Shape names passed to UIImageMaskController.Create; several patterns share one name and
        /// differ only in orientation.
        /// </summary>
        private class MaskName
        {
            public const string Cross = "4";
            public const string T = "3";
            public const string L = "5";
            public const string i = "1";
            public const string I = "2";
            public const string Dot = "0";
        }

        /// <summary>
        /// Each pattern is a set of SlotMask bits and every one includes the Center bit; for
        /// example I_Right, 0b00010011, is Center plus Right plus Left.
        /// </summary>
        private class SwapMaskPattern
        {
            public const byte Cross 	= 0b00011111;
            public const byte T_Right 	= 0b00011110;
            public const byte T_Left 	= 0b00011101;
            public const byte T_Bottom 	= 0b00011011;
            public const byte T_Up 		= 0b00010111;
			
            public const byte I_Right		= 0b00010011;
            public const byte I_Up 			= 0b00011100;
			
			public const byte i_Right 		= 0b00010010;
			public const byte i_Left 		= 0b00010001;
			public const byte i_Bottom 		= 0b00011000;
			public const byte i_Up		 	= 0b00010100;

			public const byte L_Up 			= 0b00010110;
			public const byte L_Right 		= 0b00011010;
			public const byte L_Bottom 		= 0b00011001;
			public const byte L_Left 		= 0b00011100;

            public const byte R_Up 			= 0b00010101;

            public const byte Dot 			= 0b00010000;
        }

        /// <summary>
        /// One bit per neighbour plus Center, so a full mask fits in five bits.
        /// </summary>
        private class SlotMask
        {
            public const byte Empty 	= 0b00000000;
            public const byte Left 		= 0b00000001;
            public const byte Right 	= 0b00000010;
            public const byte Top 		= 0b00000100;
            public const byte Bottom 	= 0b00001000;
            public const byte Center	= 0b00010000;
        }

        #endregion

        #region Mask pattern methods

        /// <summary>
        /// Each neighbour bit is added when that neighbour passes CheckSlotForSwap and no wall lies
        /// on that side; each bit is added at most once, so the sums act as OR. The last step adds
        /// Center only if the centre slot passes too, otherwise it returns Empty. Example: left and
        /// top usable, right walled, bottom null gives 0b00000101, and with a usable centre
        /// 0b00010101.
        /// </summary>
        private byte GetSlotMask(Slot centerSlot)
        {
            byte result = 0;

            result += CheckSlotForSwap(centerSlot[Side.Left]) && !centerSlot.GetWall(Side.Left) ? SlotMask.Left : SlotMask.Empty;
            result += CheckSlotForSwap(centerSlot[Side.Right]) && !centerSlot.GetWall(Side.Right) ? SlotMask.Right : SlotMask.Empty;
            result += CheckSlotForSwap(centerSlot[Side.Top]) && !centerSlot.GetWall(Side.Top) ? SlotMask.Top : SlotMask.Empty;
            result += CheckSlotForSwap(centerSlot[Side.Bottom]) && !centerSlot.GetWall(Side.Bottom) ? SlotMask.Bottom : SlotMask.Empty;
            result = CheckSlotForSwap(centerSlot) ? (byte)(result | SlotMask.Center) : SlotMask.Empty;

            return result;
        }

        /// <summary>
        /// Tests patterns from widest to narrowest and takes the first that is a subset of the
        /// mask, so extra neighbours are ignored: Cross, then T shapes, straight pairs, corners,
        /// then single neighbours. Example: mask 0b00010110 (Center, Top, Right) fails every T and
        /// straight pair and matches L_Up. Dot is not tested, so a mask with only the Center bit
        /// returns false.
        /// </summary>
        private bool CheckPatternForMask(byte slotMask, out MaskSettings settings)
        {
            bool checkResult = true;

            if (CheckMaskForPattern(slotMask, SwapMaskPattern.Cross))
            {
                settings = new MaskSettings(MaskName.Cross, SwapMaskPattern.Cross);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.T_Left))
            {
                settings = new MaskSettings(MaskName.T, SwapMaskPattern.T_Left);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.T_Up))
            {
                settings = new MaskSettings(MaskName.T, SwapMaskPattern.T_Up);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.T_Right))
            {
                settings = new MaskSettings(MaskName.T, SwapMaskPattern.T_Right);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.T_Bottom))
            {
                settings = new MaskSettings(MaskName.T, SwapMaskPattern.T_Bottom);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.I_Right))
            {
                settings = new MaskSettings(MaskName.I, SwapMaskPattern.I_Right);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.I_Up))
            {
                settings = new MaskSettings(MaskName.I, SwapMaskPattern.I_Up);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.L_Left))
            {
                settings = new MaskSettings(MaskName.L, SwapMaskPattern.L_Left);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.L_Up))
            {
                settings = new MaskSettings(MaskName.L, SwapMaskPattern.L_Up);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.L_Right))
            {
                settings = new MaskSettings(MaskName.L, SwapMaskPattern.L_Right);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.L_Bottom))
            {
                settings = new MaskSettings(MaskName.L, SwapMaskPattern.L_Bottom);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.R_Up))
            {
                settings = new MaskSettings(MaskName.L, SwapMaskPattern.R_Up);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.i_Left))
            {
                settings = new MaskSettings(MaskName.i, SwapMaskPattern.i_Left);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.i_Up))
            {
                settings = new MaskSettings(MaskName.i, SwapMaskPattern.i_Up);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.i_Right))
            {
                settings = new MaskSettings(MaskName.i, SwapMaskPattern.i_Right);
            }
            else if (CheckMaskForPattern(slotMask, SwapMaskPattern.i_Bottom))
            {
                settings = new MaskSettings(MaskName.i, SwapMaskPattern.i_Bottom);
            }
            else
            {
                checkResult = false;
                // default leaves name null and pattern 0, so callers rely on the false return.
                settings = default(MaskSettings);
            }

            return checkResult;
        }

        private bool CheckSlotForSwap(Slot slot)
        {
            // A slot qualifies when it exists, is not locked by the field, and is either empty or
            // holds a chip without LockSwap.
            return slot != null && !FieldAssistant.Instance.IsSlotLocked(slot) && (slot.GetChip() == null || !slot.GetChip().LockSwap);
        }

        private bool CheckMaskForPattern(byte checkedMask, byte pattern)
        {
            // Subset test: true when every bit of pattern is present in checkedMask. Example:
            // 0b00011111 & 0b00010110 equals 0b00010110, so Cross contains L_Up.
            return (checkedMask & pattern) == pattern;
        }

		/// <summary>
		/// Called with the matched pattern itself and tests in the same order as
		/// CheckPatternForMask, so the first subset branch sets the flip and mirror flags; empty
		/// branches keep the shape's default orientation.
		/// </summary>
		private void SetDirection(UIImageMaskController mask, byte pattern)
		{
			if(CheckMaskForPattern(pattern, SwapMaskPattern.Cross))
			{
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.T_Left))
			{
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.T_Up))
			{
				mask.flipXY 	= true;
				mask.mirrorX 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.T_Right))
			{
				mask.mirrorX 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.T_Bottom))
			{
				mask.flipXY 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.I_Right))
			{
				mask.flipXY 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.I_Up))
			{
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.L_Left))
			{
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.L_Up))
			{
				mask.mirrorX 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.L_Right))
			{
				mask.flipXY 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.L_Bottom))
			{
				mask.flipXY 	= true;
				mask.mirrorY 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.R_Up))
			{
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.i_Left))
			{
				mask.flipXY 	= true;
				mask.mirrorY 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.i_Up))
			{
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.i_Right))
			{
				mask.flipXY 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.i_Bottom))
			{
				mask.mirrorY 	= true;
			}
			else if(CheckMaskForPattern(pattern, SwapMaskPattern.Dot))
			{
			}

			// ApplyParams runs after the flags are set, for every pattern including ones that
			// match no branch.
			mask.ApplyParams();
		}

		#endregion

        #region Item visitor methods

        public void OnClick(ColorBlock colorBlock) { }

        public void OnClick(Bottle bottle) { }

        public void OnClick(Ice ice) { }

        public void OnClick(Yogurt yogurt) { }

        public void OnClick(Soil soil) { }

        public void OnClick(Grass grass) { }

        public void OnClick(Ground ground) { }
        #endregion

        #region Utility methods

        private float GetScale()
        {
            // Projects the world origin and the point offset by slotOffset on all three axes, then
            // divides the screen distance between them by 202.5. Example: a distance of 405 pixels
            // gives 2.
            var offsetScreenPos = FieldCamera.WorldToScreenPoint(Vector3.one * FieldAssistant.Instance.slotOffset);
            var nullScreenPos = FieldCamera.WorldToScreenPoint(Vector3.zero);
            var screenOffset = Vector3.Distance(offsetScreenPos, nullScreenPos);
            return screenOffset / 202.5f;
        }

        #endregion
    }
}
