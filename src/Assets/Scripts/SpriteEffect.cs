/*
 * Shows its child renderers and its first child Animator for a set time: Awake hides them,
 * Activate restarts the timed show by name so a second call resets the timer, and Deactivate stops
 * the timer and hides them at once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 스프라이트 이펙트. 스킬을 쓸 때 켜져서 정해진 시간 동안 보인다.
/// </summary>
public class SpriteEffect : MonoBehaviour {
    Renderer[] rds;
    Animator anim;

    void Awake() {
        rds = GetComponentsInChildren<Renderer>(true);
        anim = GetComponentInChildren<Animator>();
        Toggle(false);
    }

    public void Activate(float _duration) {
        StopCoroutine("IEnum_activate");
        StartCoroutine("IEnum_activate", _duration);
    }

    public void Deactivate() {
        StopCoroutine("IEnum_activate");
        Toggle(false);
    }

    IEnumerator IEnum_activate(float _duration) {
        Toggle(false);
        Toggle(true);
        yield return new WaitForSeconds(_duration);
        Toggle(false);
    }

    void Toggle(bool _isOn) {
        for(int i = 0; i < rds.Length; i++) {
            rds[i].enabled = _isOn;
        }
        // 다시 켜지면 처음부터 재생된다.
        if(anim) {
            anim.enabled = _isOn;
        }
    }
}
