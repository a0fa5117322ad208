/*
 * Nut is a chip that is crushed by any direct match, nearby match, explosion or clear. Crushing
 * first tries to destroy grass in its slot and then offers the nut to the collect logic. If the
 * collect is accepted, the nut is destroyed at once. Otherwise it plays a destroy animation, sound
 * and crush effect, and is destroyed when the animation ends.
 */
using Core.InputModule.GameHandlers;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class Nut : Chip
    {
        protected override void DestroyChip()
        {
            matching = false;
            base.DestroyChip();
        }

        public void TryCrush()
        {
            matching = true;
            destroing = true;

            // Grass is only touched while the nut still sits in a slot.
            if (parentSlot)
                parentSlot.TryDestroyGrass();

            var colLogic = SessionAssistant.logic;
            var colItem = new CollectItemData()
            {
                id = id,
                item = _tr,
                bornPos = _tr.position
            };
            // An accepted collect destroys the nut immediately; a rejected one still removes it,
            // but through the animated path.
            if (colLogic.Collect(colItem))
            {
                DestroyChip();
            }
            else
                StartCoroutine(DestroyChipNowRoutine());
        }

        private IEnumerator DestroyChipNowRoutine()
        {
            var anim = GetComponent<Animation>();
            PlayAnimation("Destroy");
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
            PoolManager.Instance.BerryCrushEffect_Pools[6].GetObject().Spawn(null, _tr.position);

            // Waits on the Animation component and resumes once isPlaying turns false.
            yield return new WaitWhile(() => anim.isPlaying);

            DestroyChip();
        }

        #region OverrideMethods

        #region Reactions

        protected override bool DoMatch()
        {
            TryCrush();
            // A direct match crushes the nut but reports false, unlike the other reactions.
            return false;
        }

        protected override bool DoMatchNear(int nearId)
        {
            TryCrush();
            return true;
        }

        protected override bool DoExplode()
        {
            TryCrush();
            return true;
        }

        protected override bool DoClear()
        {
            TryCrush();
            return true;
        }

        protected override void DoClick(IHandlerVisitor visitor)
        {
            visitor.OnClick(this);
        }

        #endregion Reactions

        #endregion OverrideMethods
    }
}
