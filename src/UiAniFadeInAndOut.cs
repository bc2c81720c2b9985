/*
 * Loops the CanvasRenderer's alpha along alphaCurve, with one pass every 1/speedFactor seconds and
 * t wrapping through Mathf.Repeat.
 */
using UnityEngine;

public class UiAniFadeInAndOut : MonoBehaviour
{
    public AnimationCurve alphaCurve;

    public float speedFactor = 1;

    CanvasRenderer cr;

    float t;

    void Awake()
    {
        cr = GetComponent<CanvasRenderer>();
    }

    void Update()
    {
        t += Time.deltaTime * speedFactor;
        t = Mathf.Repeat(t, 1f);

        cr.SetAlpha(alphaCurve.Evaluate(t));
    }
}
