/*
 * Flies a rocket bomb along a spiral tween to a target slot and hits whatever is there. MoveToSlot
 * raises the session's animate and matching counters and waits for the launch clip. It then spawns
 * a shadow, starts the tween, and starts two coroutines: one turns the nose along the path, the
 * other starts the destroy animation and fades the shadow shortly before landing. OnMoveComplete
 * hits the slot and releases both counters.
 */
using System.Collections;
using DG.Tweening;
using Match3Engine;
using UnityEngine;

public class Rocket : Bomb
{
    private const float HEAD_ROCKET_ANGLE = 20f;

    [SerializeField]
    private float _moveSpeed;
    [SerializeField]
    private AnimationCurve _moveCurve;
    [SerializeField]
    private Transform shadowPrefab;
    [SerializeField]
    private Vector3 shadowSize;
    private Transform _shadowTr;

    /// <summary>
    /// Each frame the shadow follows the rocket at a fixed offset and with the same rotation, until
    /// PlayDestroyAnim clears it.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (_shadowTr)
        {
            _shadowTr.position = _tr.position + shadowSize;
            _shadowTr.rotation = _tr.rotation;
        }
    }

    public void MoveToSlot(Slot slot)
    {
        PlayAnimation("Fly_Bomb_Rocket");
        AudioAssistant.Instance.Shot(AudioFXData.MoveClipName);
        SessionAssistant.Instance.Animate();
        SessionAssistant.Instance.Matching();
        // Everything inside runs only after the launch clip's length has passed.
        InvokeHelper.Invoke(delegate {
            _shadowTr = Instantiate(shadowPrefab);
            _shadowTr.position = _tr.position + shadowSize;
            _shadowTr.rotation = _tr.rotation;
            _shadowTr.localScale = Vector3Int.one;
            _shadowTr.GetComponentInChildren<SpriteRenderer>().DOFade(0.25f, 0.5f);
            Transform slotTr = slot.transform;
            // The duration grows with the square root of the distance. Example: at distance 4 with
            // _moveSpeed 1, it is 1 + 2 = 3 seconds.
            float moveDuration = 1f + Mathf.Sqrt(Vector3.Distance(_tr.position, slotTr.position) / _moveSpeed);
            Coroutine lookAt = StartCoroutine(LookRocketHeadAtTarget(_tr, slotTr));
            bool isMoveToLeft = _tr.position.x > slotTr.position.x;
            // The destroy timer adds TweenerUtils.GetDuration for the same two points to the move
            // duration.
            StartCoroutine(PlayDestroyAnim(moveDuration + TweenerUtils.GetDuration(_tr.position, slotTr.position)));
            Tween tween = TweenerUtils.MoveBySpiral
                (gameObject, _tr.position, slotTr.position, moveDuration,
                PathType.CatmullRom, PathMode.Full3D, HEAD_ROCKET_ANGLE, isMoveToLeft).SetEase(_moveCurve);
            // Stops the nose-turning coroutine, which would otherwise keep looping whenever the
            // rocket does not end exactly on the slot.
            tween.OnComplete(() => {
                if (lookAt != null)
                {
                    StopCoroutine(lookAt);
                }
                OnMoveComplete(slot);
            });
        }, _animation["Fly_Bomb_Rocket"].length);
    }

    private void OnMoveComplete(Slot slot)
    {
        SessionAssistant.Instance.EventCount++;
        PlayAnimation("Destroy");
        // A turtle gets TryCrush, a rainbow gets OnClear, and anything else gets a normal slot
        // explosion.
        if (slot.GetChip<Turtle>())
        {
            slot.GetChip<Turtle>().TryCrush(false);
        }
        else
        {
            if (slot.GetChip<Rainbow>())
            {
                slot.GetChip<Rainbow>().OnClear();
            }
            else
            {
                slot.OnExplode();
            }
        }
        // Unlocks the slot and destroys the rocket after 0.1 s, then releases the counters taken
        // in MoveToSlot.
        slot.locked = false;
        DestroyChip(0.1f);
        SessionAssistant.Instance.Animate(-1);
        SessionAssistant.Instance.Matching(-1);
    }

    /// <summary>
    /// Overridden with an empty body, so calls to it do nothing for a rocket.
    /// </summary>
    public override void ChangeLineExplosion(float delay = 0f)
    {
    }

    private IEnumerator LookRocketHeadAtTarget(Transform rocket, Transform slot)
    {
        Vector3 prevPos = rocket.position;
        yield return 0;
        while (rocket.position != slot.position)
        {
            // Vector3.Angle gives an unsigned angle from straight up to last frame's motion. The
            // sign is picked from the horizontal direction, so a leftward move turns the nose
            // counterclockwise.
            float ang = Vector3.Angle(Vector3.up, (rocket.position - prevPos));
            rocket.localEulerAngles = new Vector3(0, 0, prevPos.x > rocket.position.x ? ang : -ang);
            prevPos = rocket.position;
            yield return 0;
        }
    }

    private IEnumerator PlayDestroyAnim(float duration)
    {
        // Example: with a duration of 3, the destroy clip starts 2.55 s after this coroutine
        // begins.
        var endTime = Time.time + duration - 0.45f;
        while (Time.time < endTime) yield return new WaitForEndOfFrame();
        PlayAnimation("Destroy_Bomb_Rocket");
        // The shadow fades over 0.25 s and is then destroyed. Clearing _shadowTr stops Update from
        // moving it.
        _shadowTr.GetComponentInChildren<SpriteRenderer>().DOFade(0f, 0.25f).OnComplete(() => {
            Destroy(_shadowTr.gameObject);
            _shadowTr = null;
        });
    }

    public override void ShowCrushEffect()
    {
        PoolManager.Instance.RocketCrushEffect_Pool.GetObject().Spawn(null, _tr.position);
    }
}
