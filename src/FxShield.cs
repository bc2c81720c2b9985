/*
 * Shows a shield effect loaded from Resources. For the local player the renderer is hidden and the
 * object is destroyed after duration. For others, a coroutine scales it by size. Each fixed step
 * it then follows target plus offset, spins about Z at 100 degrees per second, and sets the tint
 * alpha from a blink curve looping every second, ending when duration passes or the target is
 * gone.
 */
using UnityEngine;
using System.Collections;

public class FxShield : MonoBehaviour {
    public AnimationCurve blinkCurve;
    float duration;
    Transform target;
    Vector3 offset;
    float size;

    public static void Show(bool isLocal, Transform target, Vector3 offset, float duration, float size) {
        FxShield g = Instantiate (Resources.Load<FxShield> ("fxs/shield"));
        if(isLocal) {
            g.GetComponent<Renderer>().enabled = false;
            Destroy (g.gameObject, duration);
        } else{
            g.target = target;
            g.offset = offset;
            g.duration = duration;
            g.size = size;
            g.StartCoroutine ("IEnum_show");
        }
    }

    IEnumerator IEnum_show() {
        Transform tr = transform;
        tr.localScale *= size;

        float t = 0f;
        float t_blink = 0f;
        float angZ = 0f;
        Material mat = GetComponent<Renderer>().material;
        int nameId = Shader.PropertyToID ("_TintColor");
        Color color = mat.GetColor (nameId);
        while (t < duration) {

            if(target == null) break;
            t += Time.fixedDeltaTime;
            t_blink += Time.fixedDeltaTime * 1f;
            if(t_blink >= 1) t_blink = 0;

            tr.position = target.transform.position + offset;
            angZ -= 100 * Time.fixedDeltaTime;
            tr.rotation = Quaternion.Euler (-90, 0, angZ);

            //t_blink가 1이 되어도 t는 더 클 수 있다.
            //이럴 경우, 더 큰 값으로 접근하게 되어 걍 쒯한다.
            float alphaFactor = Mathf.Min(1, duration - t);
            mat.SetColor(nameId, new Color(color.r, color.g, color.b, blinkCurve.Evaluate(t_blink) * alphaFactor));
            yield return new WaitForFixedUpdate ();
        }

        Destroy (gameObject);
    }
}
