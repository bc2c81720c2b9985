/*
 * Start runs as a coroutine: it waits interval seconds, then bobs anchoredPosition.y along curve ×
 * amplitude for 1/upAndDownSpeed seconds, and then waits again, with x held at 0.
 */
using UnityEngine;
using System.Collections;

public class UiAniUpAndDown : MonoBehaviour
{
    public float amplitude = 10;
    public float upAndDownSpeed = 2;
    public AnimationCurve curve;
    RectTransform rtr;

    public float interval;

    void Awake()
    {
        rtr = GetComponent<RectTransform>();
    }

    float t;
    float t_interval;

    IEnumerator Start()
    {
        while (true)
        {
            t_interval += Time.deltaTime;

            if (t_interval > interval)
            {
                t += Time.deltaTime * upAndDownSpeed;
                // x is forced to 0, so any horizontal offset set elsewhere is overwritten during a
                // bob.
                rtr.anchoredPosition = new Vector2(0, curve.Evaluate(t) * amplitude);

                if (t > 1)
                {
                    // Resetting both timers makes the next bob wait a full interval.
                    t = 0;
                    t_interval = 0;
                }
            }

            yield return null;
        }
    }

    void Update()
    {

    }
}
