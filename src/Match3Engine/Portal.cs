/*
 * Moves chips from an input portal's slot to the slot of its connected portal. Each frame an input
 * portal checks that its chip is settled and the destination is free. It then hands the chip to
 * the connected slot while keeping it visually in place, marks both slots as waiting, and runs a
 * coroutine for the entry and exit animations. The _isWork flag lets each portal run only one
 * transfer at a time.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class Portal : Substrate
    {
        public int portald;

        public Portal Connected;

        public bool isInput;

        private Chip _validChip;

        private bool _isWork;

        /// <summary>
        /// A negative portald forces input mode. A portal that is still an output is turned half a
        /// turn so that it faces the other way.
        /// </summary>
        internal void Initialize()
        {
            if (portald < 0)
            {
                isInput = true;
            }

            if (!isInput)
            {
                transform.Rotate(Vector3.forward * 180f);
            }
        }

        private void Update()
        {
            if (isInput && !_isWork && ValidateMove())
            {
                _isWork = true;
                Chip _otherChip = slot.GetChip();
                Vector3 _startPosition = _otherChip.transform.position;
                Connected.slot.SetChip(_otherChip);
                // SetChip gives the chip its new slot. Restoring the old world position keeps it
                // drawn at the input until the coroutine snaps it to the output.
                _otherChip.transform.position = _startPosition;
                // Both slots stay marked as waiting until TransferChipRoutine clears the flags, so
                // ValidateMove on either portal rejects them meanwhile.
                slot.waitChip = true;
                Connected.slot.waitChip = true;
                AudioAssistant.Instance.Shot(AudioFXData.MoveClipName);
                StartCoroutine(TransferChipRoutine(_otherChip));
            }
        }

        private bool ValidateMove()
        {
            _validChip = slot.GetChip();
            // Every condition must hold: the source chip exists, is not being destroyed or moving,
            // sits exactly on its slot and has no gravity lock. The destination must be empty, and
            // neither slot may be locked, waiting or gravity-locked.
            return _validChip != null && !_validChip.destroing && Connected.slot.GetChip() == null && !_validChip.move
                && _validChip.transform.position == slot.transform.position && !_validChip.LockGravity && !Connected.slot.GetChip()
                && !Connected.slot.locked && !slot.locked && !Connected.slot.waitChip && !slot.waitChip && !Connected.slot.LockGravity && !slot.LockGravity;
        }

        private IEnumerator TransferChipRoutine(Chip chip)
        {
            if (chip.HasAnimatoion)
            {
                chip.PlayAnimation("PortalIn");
                var endTime = Time.time + chip.GetAnimation().GetClip("PortalIn").length;
                // Waits for the clip's length, but stops early if the chip is gone or being
                // destroyed.
                yield return new WaitWhile(() => chip && !chip.destroing && Time.time < endTime);
            }

            slot.waitChip = false;
            Connected.slot.waitChip = false;
            if (chip != null && !chip.destroing)
            {
                // Snaps the chip to its new slot before the exit animation plays there.
                chip.transform.position = chip.parentSlot.transform.position;
                if (chip.HasAnimatoion)
                {
                    chip.PlayAnimation("PortalOut");
                    var endTime = Time.time + chip.GetAnimation().GetClip("PortalOut").length;
                    yield return new WaitWhile(() => chip && !chip.destroing && Time.time < endTime);
                }
            }

            _isWork = false;
        }
    }
}
