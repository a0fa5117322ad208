/*
 * Rainbow is a power-up that, once activated, strikes a set of targets with lightning and then
 * resolves them all through their slots' ProcessMatch. ActivateForChipsById targets every chip
 * with a given id. DestroyLikeBomb targets the rainbow's own id without the lightning show and
 * awards tournament points. ActivateForBomb scatters copies of a bomb over random slots before
 * resolving them. Both routines wait for SessionAssistant.CanIWait, raise the Animate and Matching
 * counters for their duration and lower them again before destroying the rainbow; activations
 * during the event in which it was created are ignored.
 */
using Core.InputModule.GameHandlers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Engine
{
    public class Rainbow : Chip
    {
        /// <summary>
        /// Called once after the chip is destroyed and then cleared, so later destructions do not
        /// call it again.
        /// </summary>
        public UnityAction OnRainbowDestroy;
        /// <summary>
        /// LightningBornDelay is the pause between successive strikes. LightningLifeTime is when
        /// each strike's FadeOut runs, and also the total wait after the collect.
        /// </summary>
        public float LightningBornDelay = 0.1f, LightningLifeTime = 1f;
        public Color LightningColor = Color.white;

        /// <summary>
        /// Chip ids targeted by ActivateForChipsRoutine; the activation methods always set it to a
        /// single id.
        /// </summary>
        private List<int> _actId;
        /// <summary>
        /// EventCount at Awake; activation requests during that same event are dropped.
        /// </summary>
        private int birth;
        /// <summary>
        /// Set by DestroyLikeBomb to skip the lightning pass and enable tournament scoring; it is
        /// reset each time the object is enabled.
        /// </summary>
        private bool _destroyLikeBomb = false;

        protected override void Awake()
        {
            base.Awake();

            powerup = PowerupType.Rainbow;

            birth = SessionAssistant.Instance.EventCount;

            PlayAnimation("Appear");
            PlayAnimation("Idle", true);
            AudioAssistant.Instance.Shot(AudioFXData.AppearClipName);
        }

        private void OnEnable()
        {
            _destroyLikeBomb = false;
        }

        protected override void DestroyChip()
        {
            matching = false;
            base.DestroyChip();

            // Invoked after base destruction, then nulled so it runs at most once per
            // registration.
            if (OnRainbowDestroy != null)
            {
                OnRainbowDestroy();
                OnRainbowDestroy = null;
            }
        }

        public void ActivateForChipsById(int id)
        {
            if (destroing)
                return;

            // A rainbow created in the current event ignores the request without any other effect.
            if (birth != SessionAssistant.Instance.EventCount)
            {
                _actId = new List<int>
                {
                    id
                };
                StartCoroutine(ActivateForChipsRoutine());
            }
        }

        public void ActivateForBomb(Bomb bomb)
        {
            if (destroing)
                return;

            if (birth != SessionAssistant.Instance.EventCount)
            {
                _actId = new List<int> 
                {
                    bomb.id
                };
                StartCoroutine(ActivateForBombsRoutine(bomb));
            }
        }

        IEnumerator ActivateForBombsRoutine(Bomb bomb)
        {
            // LockSwap is set immediately, even though the routine may still be waiting for the
            // session to settle.
            LockSwap = true;
            while (!SessionAssistant.Instance.CanIWait())
                yield return null;

            destroing = true;
            matching = true;
            // These increments are paired with the decrements after the lightning pass and must
            // stay balanced with them.
            SessionAssistant.Instance.Animate(+1);
            SessionAssistant.Instance.Matching(+1);

            // Number of bomb copies, capped by the number of candidate slots: rand 5 with 3
            // candidates gives 3 copies.
            int rand = bomb.mixBombRange.GetRandom();

            var bombList = new List<Chip>() { bomb };

            var targetSlotlist = FieldAssistant.Instance.GetSlotlist(
                FieldAssistant.Instance.allSlots, SessionAssistant.logic.RandomSlotForBombCondition);
            var targetsCount = rand >= targetSlotlist.Count ? targetSlotlist.Count : rand;

            Bomb spawnBomb = null;
            Slot destinationSlot = null;
            // Each picked slot is removed at the end of its iteration, so no slot receives two
            // copies.
            for (int i = 0; i < targetsCount; i++)
            {
                int randIndex = Random.Range(0, targetSlotlist.Count);
                destinationSlot = targetSlotlist[randIndex];
                if (destinationSlot.GetChip() != null)
                {
                    // Any chip already in the slot is hidden before the new bomb is placed there.
                    destinationSlot.GetChip().HideChip();
                }
                if (bomb is BombRocket)
                {
                    var rocket = FieldAssistant.Instance.GetNewChip<BombRocket>("Bomb_Rocket", destinationSlot);
                    rocket.Initialize((bomb as BombRocket).rocketCount);
                    spawnBomb = rocket;
                }
                else if (bomb.id == 27)
                {
                    // Bomb id 27 always spawns the radius 5 prefab instead of one matching its
                    // Radius.
                    spawnBomb = FieldAssistant.Instance.GetNewChip<Bomb>("Bomb_R" + 5, destinationSlot);
                }
                else
                {
                    spawnBomb = FieldAssistant.Instance.GetNewChip<Bomb>("Bomb_R" + bomb.Radius, destinationSlot);
                }
                if (spawnBomb != null)
                {
                    // Radius-0 bombs get a coin flip: a roll of 1 calls ChangeLineExplosion(0),
                    // and a roll of 0 keeps the bomb's direction.
                    if (spawnBomb.Radius == 0)
                    {
                        int randomdirection = Random.Range(0, 2);
                        if (randomdirection == 1)
                        {
                            spawnBomb.ChangeLineExplosion(0);
                        }
                    }
                    // Energy is zeroed and the copy is highlighted; the highlight is removed after
                    // its lightning strike.
                    spawnBomb.Energy = 0;
                    bombList.Add(spawnBomb);
                    spawnBomb.DoHighlight(true);
                    // The 0.1 s pause follows only a successful spawn.
                    yield return new WaitForSeconds(0.1f);
                }
                targetSlotlist.RemoveAt(randIndex);
            }
            // Advances the session event counter once all copies are placed.
            SessionAssistant.Instance.EventCount++;

            var s = parentSlot;
            int sx = s.x, sy = s.y;
            var wait_sound = new WaitForSeconds(0.1f);
            var wait_fade = new WaitForSeconds(LightningLifeTime - 0.1f);
            var wait_born = new WaitForSeconds(LightningBornDelay);

            var defeatList = new List<EffectBase>();
            var prevAnims = new Dictionary<Chip, string>();
            // Orders targets by their unsigned angle from straight up, measured from the rainbow,
            // largest first. A target directly below (180°) is struck before one directly above
            // (0°), and the int cast makes differences under one degree compare as equal.
            bombList.Sort((a, b) => (int)(Vector2.Angle(Vector2.up, new Vector2(b.X - sx, b.Y - sy)) -
                Vector2.Angle(Vector2.up, new Vector2(a.X - sx, a.Y - sy))));

            AudioAssistant.Instance.Shot("CollectTiles");
            GetComponent<Animator>().SetBool("rotate", true);
            foreach (var ch in bombList)
            {
                defeatList.Add(PoolManager.Instance.RainbowChipsDefeatEffect_Pool.GetObject().Spawn(null, ch.transform.position));
                var anim = ch.GetAnimation();
                if (anim)
                {
                    // Remembers the animation that was playing before Defeat, or null if none, so
                    // it can be restored later.
                    if (!prevAnims.ContainsKey(ch))
                        prevAnims.Add(ch, !anim.isPlaying ? null : Utils.GetCurrAnimationName(anim));

                    ch.PlayAnimation("Defeat");
                }

                var lightning = PoolManager.Instance.RainbowLightning_Pool.GetObject().Spawn(null, _tr.position, ch.transform.position);
                // If no lightning spawns, the delay and the un-highlighting are skipped for that
                // target.
                if (!lightning)
                    continue;

                lightning.Invoke("FadeOut", LightningLifeTime);
                
                yield return wait_born;

                ch.DoHighlight(false);
            }

            PoolManager.Instance.RainbowCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
            // The rainbow itself is reported to the collect logic as a simple item with a fixed
            // id.
            SessionAssistant.logic.CollectEnergy(1, this);

            var colLogic = SessionAssistant.logic;
            var colItem = new CollectItemData()
            {
                id = 25,
                bornPos = _tr.position,
                item = _tr,
                simple = true
            };
            colLogic.Collect(colItem);

            // wait_sound and wait_fade add up to LightningLifeTime: with 1 s that is 0.1 s and
            // then 0.9 s, matching each strike's FadeOut.
            yield return wait_sound;

            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);

            yield return wait_fade;

            foreach (var item in defeatList)
                item.Despawn();

            GetComponent<Animator>().SetBool("rotate", false);
            // The first renderer is hidden before the rainbow's slot is processed and the chip is
            // removed from it.
            artRootComponent.GetRenders()[0].gameObject.SetActive(false);
            SessionAssistant.Instance.Animate(-1);
            SessionAssistant.Instance.Matching(-1);
            // The rainbow's own slot is resolved before any of the bombs.
            parentSlot.ProcessMatch(true);
            ParentRemove();

            var oneVec = Vector3.one;
            // Earlier animations and unit scale are restored only on chips that still exist and
            // are not being destroyed.
            foreach (var item in prevAnims)
            {
                if (item.Key && !item.Key.destroing)
                {
                    if (string.IsNullOrEmpty(item.Value))
                        item.Key.StopAnimation();
                    else
                        item.Key.PlayAnimation(item.Value);

                    item.Key.transform.localScale = oneVec;
                }
            }

            // After every four processed bombs the loop waits until CanIWait is true, so the bombs
            // resolve in batches; null entries are skipped and not counted.
            int waitCounter = 0;
            int waitCounterLimit = 4;
            for (int i = 0; i < bombList.Count; i++)
            {
                if (bombList[i] != null)
                {
                    // bombList[0] is the original bomb, so it is resolved together with the
                    // copies.
                    bombList[i].parentSlot.ProcessMatch(true);
                    waitCounter++;
                }

                if (waitCounterLimit <= waitCounter)
                {
                    waitCounter = 0;
                    while (!SessionAssistant.Instance.CanIWait())
                        yield return null;
                }
            }

            DestroyChip();
        }

        IEnumerator ActivateForChipsRoutine()
        {
            // Without a parent slot, the rainbow is destroyed at once and no targets are hit.
            if (parentSlot == null)
            {
                DestroyChip();
                yield break;
            }
            Slot parSl = parentSlot;
            // waitChip on the rainbow's slot keeps that slot out of the target scan below; it is
            // cleared near the end.
            parSl.waitChip = true;
            LockSwap = true;

            while (!SessionAssistant.Instance.CanIWait())
                yield return 0;

            destroing = true;
            SessionAssistant.Instance.Animate(+1);
            SessionAssistant.Instance.Matching(+1);
            // The slot is captured before ParentRemove so it can be processed along with the
            // targets later.
            var s = parentSlot;
            matching = true;
            ParentRemove();
            GetComponent<Animator>().SetBool("rotate", true);

            int sx = s.x, sy = s.y;
            var wait_sound = new WaitForSeconds(0.1f);
            var wait_fade = new WaitForSeconds(LightningLifeTime - 0.1f);
            var wait_born = new WaitForSeconds(LightningBornDelay);

            // The chip list is copied to an array, so changes to allChips during the routine do
            // not affect the scan.
            var allChips = FieldAssistant.Instance.allChips.ToArray();
            var slotList = new List<Slot>();
            var defeatList = new List<EffectBase>();
            var prevAnims = new Dictionary<Chip, string>();

            foreach (var ch in allChips)
                if (ch && _actId.Contains(ch.id))
                {
                    Slot parSlot;
                    // A target is skipped if its slot is waiting, or if it has a first slot
                    // ability with Priority 1 or higher.
                    if ((parSlot = ch.parentSlot) && !parSlot.waitChip)
                    {
                        if (!parSlot.GetFirstSlotAbility(true) || parSlot.GetFirstSlotAbility(true).Priority < 1)
                            slotList.Add(ch.parentSlot);
                    }
                }

            slotList.Sort((a, b) => (int)(Vector2.Angle(Vector2.up, new Vector2(b.x - sx, b.y - sy)) - Vector2.Angle(Vector2.up, new Vector2(a.x - sx, a.y - sy))));

            AudioAssistant.Instance.Shot("CollectTiles");

            // In bomb mode there is no lightning, no Defeat animation and no snail hit, so
            // prevAnims stays empty.
            if (!_destroyLikeBomb) 
            {
                foreach (var sl in slotList)
                {
                    defeatList.Add(PoolManager.Instance.RainbowChipsDefeatEffect_Pool.GetObject().Spawn(null, sl.transform.position));
                    var anim = sl.GetChip() == null ? null : sl.GetChip().GetAnimation();
                    if (anim)
                    {
                        if (!prevAnims.ContainsKey(sl.GetChip()))
                            prevAnims.Add(sl.GetChip(), !anim.isPlaying ? null : Utils.GetCurrAnimationName(anim));

                        sl.GetChip().PlayAnimation("Defeat");
                    }

                    var lightning = PoolManager.Instance.RainbowLightning_Pool.GetObject().Spawn(null, _tr.position, sl.transform.position);
                    if (!lightning)
                        continue;

                    lightning.Invoke("FadeOut", LightningLifeTime);

                    yield return wait_born;

                    // A chip with the Snail ability is exploded directly once its strike lands.
                    if (sl.GetChip() && sl.GetChip().GetAbility<Snail>())
                    {
                        sl.GetChip().GetAbility<Snail>().OnExplode();
                    }
                }
            }

            // Slots that carry a Snail ability are dropped here, so ProcessMatch below does not
            // reach them.
            slotList.RemoveAll(x => x.GetAbility<Snail>());
            PoolManager.Instance.RainbowCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
            SessionAssistant.logic.CollectEnergy(1, this);

            var colLogic = SessionAssistant.logic;
            var colItem = new CollectItemData()
            {
                id = 25,
                bornPos = _tr.position,
                item = _tr,
                simple = true
            };
            colLogic.Collect(colItem);

            yield return wait_sound;

            AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);

            yield return wait_fade;

            // The rainbow's former slot is added last, so it is resolved together with the
            // targets.
            slotList.Add(s);
            foreach (var item in defeatList)
                item.Despawn();
            foreach (var sl in slotList)
                sl.ProcessMatch(true);


            var oneVec = Vector3.one;
            foreach (var item in prevAnims)
            {
                if (item.Key && !item.Key.destroing)
                {
                    if (string.IsNullOrEmpty(item.Value))
                        item.Key.StopAnimation();
                    else
                        item.Key.PlayAnimation(item.Value);

                    item.Key.transform.localScale = oneVec;
                }
            }

            parSl.waitChip = false;
            matching = false;

            if (_destroyLikeBomb)
            {
                int explosionPoints = 0;
                // Tournament points are added only in bomb mode and only when the user qualifies
                // for tournaments; isExplodeAnotherBomb is reset either way.
                if (GameController.Instance.IsUserReadyForTournaments())
                {
                    explosionPoints = BoostManager.Instance.GetExplosionPoints(BoostManager.ExplosionMixType.None, 4, SessionAssistant.logic.EndTPointsMultiplier);
                    FlyingElementAnimType anim = FlyingElementAnimType.M3UpThenTarget;
                    // Example: 100 base points become 150 when another bomb triggered this one and
                    // the session is not finished, then 450 with the x3 bonus active.
                    if (isExplodeAnotherBomb && !SessionAssistant.logic.IsFinished)
                        explosionPoints = (int)(explosionPoints * 1.5f);
                    if (HUDController.Instance.GetEnergyBar().IsX3ScoreActive)
                    {
                        explosionPoints *= 3;
                        anim = FlyingElementAnimType.M3UpThenTargetX3;
                    }
                    SessionAssistant.logic.AddTournamentPoints(explosionPoints, _tr.position + new Vector3(0, 0, 90), anim);
                    isExplodeAnotherBomb = false;
                    // This award consumes the x3 bonus, and the window is told about the tripled
                    // points.
                    if (HUDController.Instance.GetEnergyBar().IsX3ScoreActive)
                    {
                        HUDController.Instance.GetEnergyBar().IsX3ScoreActive = false;
                        UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window").ProcessX3TPoints(explosionPoints, 0.5f);
                    }
                }
                isExplodeAnotherBomb = false;
            }
            GetComponent<Animator>().SetBool("rotate", false);
            SessionAssistant.Instance.Animate(-1);
            SessionAssistant.Instance.Matching(-1);

            DestroyChip();
        }
        
        /// <summary>
        /// Targets chips that share the rainbow's own id. The same destroing and birth checks
        /// apply, and the flag stays set even if the request is ignored.
        /// </summary>
        public void DestroyLikeBomb()
        {
            _destroyLikeBomb = true;
            ActivateForChipsById(id);
        }

        #region OverrideMethods

        #region Reactions

        protected override bool DoMatch()
        {
            return false;
        }

        protected override bool DoExplode()
        {
            return false;
        }

        protected override bool DoMatchNear(int nearId)
        {
            return false;
        }

        protected override bool DoClear()
        {
            // Renderers are moved 100 sorting orders up so the rainbow draws above its targets.
            foreach (var item in artRootComponent.GetRenders())
                item.sortingOrder += 100;

            var colors = new int[7];

            // Counts chips per id for ids 0 to 6 only; other ids are ignored.
            foreach (var item in FieldAssistant.Instance.allChips)
            {
                if (item.id > -1 && item.id < 7)
                    colors[item.id]++;
            }

            int color = 0;
            int max = 0;

            // Picks the most common id, and the lowest id on a tie: counts 3, 5, 5 pick id 1. If
            // no chip was counted, the id stays 0.
            for (int i = 0; i < colors.Length; i++)
                if (colors[i] > max)
                {
                    max = colors[i];
                    color = i;
                }

            ActivateForChipsById(color);

            return true;
        }

        protected override void DoClick(IHandlerVisitor visitor)
        {
            // A click registers only when the rainbow is not moving and sits exactly at its slot's
            // position.
            if (move == false && parentSlot.transform.position == _tr.position)
                visitor.OnClick(this);
        }

        protected override void DoSwap(IHandlerVisitor visitor, Side swapSide)
        {
            if (!move)
                visitor.OnSwap(this, swapSide);
        }

        #endregion Reactions

        #endregion OverrideMethods
    }
}
