/*
 * A Chip with levels. Each crush turns random berry slots into Shovel chips that fly in from the
 * box. TryCrush acts once per SessionAssistant event and spends a level. It then runs
 * ChipConvertRoutine for GARDENBOX_CHIP_CHANGE_COUNT slots, or for one slot with destroy set when
 * the level reaches zero. The routine holds SessionAssistant waiting, Animate and Matching up by
 * one until the flights end, then destroys the box if asked. Only explosions crush it;
 * neighbouring matches return false and clears do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{

    public class GardenBox : Chip
    {

        #region Parts

        public Transform[] chipSlots;

        #endregion Parts

        #region Variables

        private int _birth;
        /// <summary>
        /// Hits left before the final crush; Initialize overwrites it with the level data.
        /// </summary>
        private int _level = 1;

        #endregion

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();
            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.CacheItem(this);
        }

        protected override void DestroyChip()
        {
            if (FieldAssistant.HasInstance)
                FieldAssistant.Instance.RemoveCachedItem(this);
            base.DestroyChip();
        }

        #endregion

        #region Public methods

        public void Initialize(int id, int level)
        {
            _level = level;

            // Stamping the birth here makes a crush in the same event that created the box do
            // nothing.
            _birth = SessionAssistant.Instance.EventCount;
        }

        public void TryCrush(bool force = false)
        {
            if (_birth == SessionAssistant.Instance.EventCount)
                return;
            _birth = SessionAssistant.Instance.EventCount;
            // The event is stamped before this check, so an exhausted box still absorbs the event
            // without effect.
            if (_level <= 0) return;

            PoolManager.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);

            _level--;

            // Without a parent slot, the level is spent and the effects play, but no shovels are
            // spawned and the box is not destroyed.
            if (parentSlot == null)
                return;

            if (_level == 0)
            {
                StartCoroutine(ChipConvertRoutine(1, true));
            }
            else
            {
                StartCoroutine(ChipConvertRoutine(Constants.GARDENBOX_CHIP_CHANGE_COUNT));
            }

        }

        #endregion

        #region Protected

        private IEnumerator ChipConvertRoutine(int pointsCount, bool destroy = false)
        {
            var usedSlots = new Dictionary<Slot, Chip>();
            var particles = new List<GameObject>();

            int i = 0;
            int loop = 0;
            int loopPrevent = 100;
            // loopPrevent caps the search at 100 tries, because a try can return null or an
            // already chosen slot. For example, with only 2 berry slots and pointsCount 4, the
            // loop stops after 100 tries having found 2.
            while (i < pointsCount && ++loop <= loopPrevent)
            {
                // The first predicate asks for an unreserved slot holding a Berry; the second asks
                // for a slot that accepts a chip, is not a portal and is not replace-locked.
                var slot = FieldAssistant.Instance.GetRandomSlot(
                    s => s.waitChip == false
                         && s.GetChip<Berry>(),
                    s => FieldAssistant.Instance.CanSetChip(s, true, true) && s.GetSubstrate<Portal>() == null && s.LockReplace == false);

                if (slot != null && !usedSlots.ContainsKey(slot))
                {
                    usedSlots.Add(slot, null);

                    var ch = slot.GetChip();

                    if (ch)
                    {
                        // The old chip starts fading after 0.5 s and is hidden after the FadeOut
                        // clip's length. Each step checks that the chip still exists, since it may
                        // be destroyed in between.
                        InvokeHelper.Invoke(() =>
                        {
                            if (ch)
                            {
                                ch.PlayAnimation("FadeOut");
                                InvokeHelper.Invoke(() =>
                                {
                                    if (ch)
                                        ch.HideChip();
                                }, ch.GetAnimation().GetClip("FadeOut").length);
                            }
                        }, 0.5f);
                    }

                    // The shovel is created for the target slot but moved to the box's position,
                    // so it visibly flies from the box.
                    usedSlots[slot] = FieldAssistant.Instance.GetNewChip<Shovel>("Shovel", slot, true);
                    usedSlots[slot].transform.position = _tr.position;

                    foreach (var rend in usedSlots[slot].artRootComponent.GetRenders())
                        rend.sortingOrder += 50;

                    var particle = PoolManager.Instance.FlyParticle_Pool.GetObject().Spawn(usedSlots[slot].transform, Vector3.zero).gameObject;
                    particles.Add(particle);

                    ++i;
                }

            }

            // Slots that were not found become shovels created at the box's slot and cleared at
            // once.
            int lockedChipsCount = pointsCount - usedSlots.Count;

            for (int j = 0; j < lockedChipsCount; ++j)
            {
                Chip chip = FieldAssistant.Instance.GetNewChip<Shovel>("Shovel", parentSlot, false);
                chip.OnClear();
                Debug.LogError("LockedChipsCount " + chip);
            }
            SessionAssistant.Instance.waiting++;
            SessionAssistant.Instance.Animate(1);
            SessionAssistant.Instance.Matching(1);
            var maxDuration = 0f;
            foreach (var item in usedSlots)
            {
                var duration = AnimationAssistant.Instance.CollectElemFlyTo(item.Value.transform,
                                   item.Key.transform.position, Utils.Rotate2DVec(Vector3.down, Random.Range(0, 360)));

                if (duration > maxDuration)
                    maxDuration = duration;
            }

            // Waits for the longest flight; sorting orders and particles are reset only after
            // that.
            yield return new WaitForSeconds(maxDuration);

            foreach (var item in usedSlots)
                foreach (var rend in item.Value.artRootComponent.GetRenders())
                    if (rend)
                        rend.sortingOrder -= 50;

            foreach (var part in particles)
                Destroy(part.gameObject);

            // On the final level the box plays its crush effect once more and destroys itself
            // before the counters are lowered.
            if (destroy)
            {
                PoolManager.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
                AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
                DestroyChip();
            }

            SessionAssistant.Instance.waiting--;
            SessionAssistant.Instance.Animate(-1);
            SessionAssistant.Instance.Matching(-1);
        }

        #endregion

        #region Chip

        protected override bool DoMatch() { return true; }

        protected override bool DoExplode()
        {
            TryCrush(false);
            return true;
        }

        protected override bool DoMatchNear(int nearId)
        {
            return false;
        }

        protected override bool DoClear()
        {
            return true;
        }

        #endregion Chip
    }
}
