/*
 * Shakes the object it sits on, normally a camera, around the local position it had at Awake; the
 * last instance to wake is kept in ins. DoHitShake stops any shake in progress and snaps back
 * before starting a new coroutine, so shakes do not stack and the rest position does not drift.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 카메라 효과 (2D). 카메라 오브젝트에 붙여서 맞았을때 화면을 흔든다.
/// </summary>
public class CamEffect : MonoBehaviour {
    public static CamEffect ins;

    Transform tr;
    Vector3 initLPos;
    Coroutine co_hitShake;

    void Awake() {
        ins = this;
        tr = transform;
        initLPos = tr.localPosition;
    }

    /// <summary>
    /// _speed : 흔들리는 빠르기, _amount : 흔들리는 크기, _duration : 시간.
    /// </summary>
    public void DoHitShake(float _speed, float _amount, float _duration) {
        if(co_hitShake != null) StopCoroutine(co_hitShake);
        tr.localPosition = initLPos;
        co_hitShake = StartCoroutine(IEnum_hitShake(_speed, _amount, _duration));
    }

    IEnumerator IEnum_hitShake(float _speed, float _amount, float _duration) {
        Vector3 offset = Vector3.zero;
        float t = _duration;
        while(t > 0) {
            t -= Time.deltaTime;
            // The amplitude fades linearly: with _duration 0.5 and 0.25 s left, the random target
            // is scaled by _amount × 0.5. A _duration of 0 or less skips the loop.
            Vector3 rand = Random.insideUnitCircle * _amount * Mathf.Max(t, 0) / _duration;
            offset = Vector3.Lerp(offset, rand, Mathf.Clamp01(Time.deltaTime * _speed));
            tr.localPosition = initLPos + offset;
            yield return null;
        }
        tr.localPosition = initLPos;
    }
}
