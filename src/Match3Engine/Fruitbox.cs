/*
 * A Chip with a fixed number of levels. When it loses its last level, it throws chips of its
 * collect id across the field and then restores itself. TryCrush spends one level per
 * SessionAssistant event, hides the matching level sprite and raises SessionAssistant.waiting. At
 * zero it hides its chip renderers, starts ChipConvertRoutine and schedules Restore; otherwise it
 * lowers waiting at once. ChipConvertRoutine picks random free slots, flies new berries or nuts to
 * them, swaps them in, then lowers waiting and Animate. Explosions and any neighbouring match call
 * TryCrush; clears do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    public class Fruitbox : Chip
    {
        #region Parts

        /// <summary>
        /// Child transforms that show the contained chip sprite and also serve as launch positions
        /// for the thrown berries.
        /// </summary>
        public Transform[] chipSlots;
        /// <summary>
        /// After each decrement TryCrush hides levelSprites[_level], so indices run from
        /// FRUITBOX_MAX_LEVEL minus one down to 0.
        /// </summary>
        public GameObject[] levelSprites;
        public Sprite[] sprites;

        #endregion Parts

        #region Variables

        private SpriteRenderer[] _chipRenderers;
        private int _birth;
        private int _level;
        #endregion

        #region Public methods

        public void Initialize(int id)
        {
            // collectId is the base Chip field; the later routine reads it to decide between nuts
            // and berries.
            collectId = id;
            _level = Constants.FRUITBOX_MAX_LEVEL;
            _birth = SessionAssistant.Instance.EventCount;

            _chipRenderers = new SpriteRenderer[chipSlots.Length];
            // Ids below sprites.Length use their own sprite, and id 10 uses sprite 7. Any other id
            // leaves the _chipRenderers entries null.
            if (collectId < sprites.Length)
            {
                for (var i = 0; i < chipSlots.Length; ++i)
                {
                    _chipRenderers[i] = chipSlots[i].GetComponent<SpriteRenderer>();
                    _chipRenderers[i].sprite = sprites[id];
                }
            }
            else if (collectId == 10) // Black berry is block item
            {
                for (var i = 0; i < chipSlots.Length; ++i)
                {
                    _chipRenderers[i] = chipSlots[i].GetComponent<SpriteRenderer>();
                    _chipRenderers[i].sprite = sprites[7];
                }
            }
        }

        public void TryCrush(bool force = false)
        {
            if (
                _birth == SessionAssistant.Instance.EventCount
                || _level <= 0
            )
                return;
            _birth = SessionAssistant.Instance.EventCount;

            // waiting stays raised for the whole crush. It is lowered at once on a non-final hit;
            // on the final hit it is lowered at the end of ChipConvertRoutine.
            SessionAssistant.Instance.waiting++;

            PoolManager.Instance.FruitBoxCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
            AudioAssistant.Instance.Shot(AudioFXData.MatchClipName);

            _level--;
            levelSprites[_level].SetActive(false);
            if (_level <= 0)
            {
                _level = 0;
                foreach (var item in _chipRenderers)
                    item.enabled = false;

                var slot = parentSlot;
                {
                    AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
                    // The box's own slot is the center, and FRUITBOX_CHIP_CHANGE_COUNT sets how
                    // many chips are thrown.
                    StartCoroutine(ChipConvertRoutine(chipSlots, slot.x, slot.y, collectId, Constants.FRUITBOX_CHIP_CHANGE_COUNT));
                    // Restore runs by name after 0.8 s, on its own timer, whether or not the
                    // convert routine has finished.
                    Invoke("Restore", 0.8f);
                }
            }
            else
            {
                SessionAssistant.Instance.waiting--;
            }
        }

        protected virtual void Restore()
        {
            _level = Constants.FRUITBOX_MAX_LEVEL;
            for (int i = 0; i < levelSprites.Length; ++i)
                levelSprites[i].SetActive(true);
            foreach (var item in _chipRenderers)
                item.enabled = true;
        }

        #endregion

        #region Protected

        protected IEnumerator ChipConvertRoutine(Transform[] pos, int centerX, int centerY, int chipId, int pointsCount)
        {
            // Slots in this shared set are skipped when choosing targets, and each slot used here
            // is removed from it at the end.
            var globalSelectedSlots = SessionAssistant.Instance.GetSelectedSlots(typeof(Fruitbox));
            var center = FieldAssistant.Instance.GetSlot(centerX, centerY);

            if (center == null)
                yield break;

            var usedSlots = new Dictionary<Slot, Chip>();
            var particles = new List<GameObject>();

            // Colors not yet collected, minus this box's own; target slots holding such a chip may
            // have it replaced.
            List<int> ids = SessionAssistant.logic.GetNotCollectedList();
            ids.Remove(chipId);


            // A candidate must accept a chip, must not be a portal, reserved or locked, and must
            // be empty or hold a replaceable, unlocked chip of another uncollected color.
            var slotsList = FieldAssistant.Instance.GetRandomSlots(
                s => FieldAssistant.Instance.CanSetChip(s, true, true)
                     && !globalSelectedSlots.Contains(s)
                     && s.GetSubstrate<Portal>() == null
                     && s.LockReplace == false
                     && s.waitChip == false
                     && (s.GetChip() == null || (ids.Contains(s.GetChip().id) && s.GetChip().LockReplace == false)), pointsCount);

            if (slotsList != null)
            {
                foreach (var item in slotsList)
                {
                    usedSlots.Add(item, null);
                    // waitChip reserves the slot so other routines and this filter skip it until
                    // the final loop clears it.
                    item.waitChip = true;
                }
            }
            // Example: with pointsCount 5 and only 3 candidate slots, 2 extra chips are created at
            // the box and matched at once by the loop below.
            int lockedChipsCount = pointsCount - usedSlots.Count;
            SessionAssistant.Instance.Animate(1);


            var counter = 0;
            var keys = new List<Slot>(usedSlots.Keys);
            Slot slot = FieldAssistant.Instance.GetSlot(centerX, centerY);
            foreach (var key in keys)
            {
                // This loop tests collectId but the extra-chip loop tests chipId; TryCrush passes
                // the same value for both. Id 6 spawns a Nut at the box's slot instead of a berry.
                if (collectId == 6)
                {
                    usedSlots[key] = FieldAssistant.Instance.GetNewChip<Nut>("Nut", slot, false);
                }
                else
                {
                    // The counter wraps before reaching the last position. With three positions,
                    // the launches use 0, 1, 0, 1 and so on.
                    if (counter + 1 >= pos.Length)
                        counter = 0;
                    usedSlots[key] = FieldAssistant.Instance.GetNewBerry(chipId, key, pos[counter++].position, true);
                }

                // Raising the sorting order by 50 draws flying chips above the board; it is
                // lowered by 50 again after landing.
                foreach (var rend in usedSlots[key].artRootComponent.GetRenders())
                    rend.sortingOrder += 50;

                // Unparenting lets the chip fly in world space to its target slot.
                usedSlots[key].transform.SetParent(null);

                var particle = PoolManager.Instance.FlyParticle_Pool.GetObject().Spawn(usedSlots[key].transform, Vector3.zero).gameObject;
                particles.Add(particle);
            }

            // put additional
            for (int i = 0; i < lockedChipsCount; ++i)
            {
                Chip chip = null;
                if (chipId == 6)
                    chip = FieldAssistant.Instance.GetNewChip<Nut>("Nut", slot, false);
                else
                    chip = FieldAssistant.Instance.GetNewBerry(chipId, slot, pos[0].position, true);

                chip.OnMatch();
            }

            // animate fly items
            var maxDuration = 0f;
            foreach (var item in usedSlots)
            {
                var duration = AnimationAssistant.Instance.CollectElemFlyTo(item.Value.transform,
                                  item.Key.transform.position, Utils.Rotate2DVec(Vector3.up * 0.5f, Random.Range(0, 360)));
                if (duration > maxDuration)
                    maxDuration = duration;
            }

            // Waits until 0.2 s before the longest flight ends, then fades the chips still in the
            // target slots to transparent over 0.2 s.
            yield return new WaitForSeconds(maxDuration - 0.2f);

            foreach (var item in usedSlots)
            {
                if (item.Key.GetChip())
                {
                    var spriteRend = item.Key.GetChip().GetComponentInChildren<SpriteRenderer>();
                    if (spriteRend != null) spriteRend.DOColor(Constants.TRANSPARENT_COLOR, 0.2f);
                }
            }
            yield return new WaitForSeconds(0.15f);

            foreach (var part in particles)
                Destroy(part.gameObject);

            foreach (var item in usedSlots)
            {
                foreach (var rend in item.Value.artRootComponent.GetRenders())
                    rend.sortingOrder -= 50;

                if (item.Key.GetChip())
                {
                    // If the chip now in the slot is not a replaceable color, it is restored to
                    // white and kept, and the flown chip is hidden. Otherwise the old chip is
                    // hidden and the new one is placed.
                    if (!ids.Contains(item.Key.GetChip().id))
                    {
                        var spriteRend = item.Key.GetChip().GetComponentInChildren<SpriteRenderer>();
                        spriteRend.DOKill(false);
                        spriteRend.color = Color.white;
                        item.Value.HideChip();
                        continue;
                    }
                    else item.Key.GetChip().HideChip();
                }
                item.Key.SetChip(item.Value);
            }
            yield return new WaitForSeconds(0.1f);
            foreach (var item in usedSlots)
            {
                globalSelectedSlots.Remove(item.Key);
                item.Key.waitChip = false;
            }
            // Releases the waiting count raised in TryCrush and the Animate count raised above.
            SessionAssistant.Instance.waiting--;
            SessionAssistant.Instance.Animate(-1);
        }

        #endregion Protected

        #region Chip

        protected override bool DoMatch() { return true; }

        protected override bool DoExplode()
        {
            TryCrush(false);
            return true;
        }

        protected override bool DoMatchNear(int nearId)
        {
            TryCrush(false);
            return true;
        }
        protected override bool DoClear()
        {
            return true;
        }

        #endregion Chip
    }
}
