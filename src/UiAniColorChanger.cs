/*
 * Cycles a CanvasRenderer's color: every changeInterval seconds it picks a random HSV color within
 * the varH, varS and varV ranges and fades toward it from the color currently shown.
 */
using UnityEngine;

public class UiAniColorChanger : MonoBehaviour
{
    [SerializeField]
    private float changeInterval = 1;
    [SerializeField]
    MinMax varH;
    [SerializeField]
    MinMax varS;
    [SerializeField]
    MinMax varV;

    float changeIntervalI;
    CanvasRenderer cr;

    float t;
    float t0;

    Color startColor;
    Color endColor;

    void Awake()
    {
        cr = GetComponent<CanvasRenderer>();
        // The reciprocal makes t0 reach 1 over one interval; with changeInterval 2, t0 grows by
        // 0.5 per second.
        changeIntervalI = 1f / changeInterval;
    }

    void Start()
    {
        startColor = Color.HSVToRGB(Random.Range(varH.min, varH.max), Random.Range(varS.min, varS.max), Random.Range(varV.min, varV.max));
        endColor = Color.HSVToRGB(Random.Range(varH.min, varH.max), Random.Range(varS.min, varS.max), Random.Range(varV.min, varV.max));
    }

    void Update()
    {
        t += Time.deltaTime;

        if (t > changeInterval)
        {
            t = 0;
            t0 = 0;
            // Starting from the color currently rendered avoids a jump when a new target is
            // picked.
            startColor = cr.GetColor();
            endColor = Color.HSVToRGB(Random.Range(varH.min, varH.max), Random.Range(varS.min, varS.max), Random.Range(varV.min, varV.max));
        }

        t0 += Time.deltaTime * changeIntervalI;
        // Color.Lerp clamps t0, so any overshoot just holds endColor.
        cr.SetColor(Color.Lerp(startColor, endColor, t0));
    }
}
